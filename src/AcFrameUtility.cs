/*
 * Provides reflection and boot helpers. GetAssemblies filters the current AppDomain's assemblies
 * by name prefix, and AcIO.GetIO uses the result to scan for getter methods.
 */
using System.Collections.Generic;
using System.Reflection;
using CYNEBEX;

public static class AcFrameUtility
{
	// 標準ライブラリのアセンブリかどうか
	public static bool IsStandardAssembryName( string name )
	{
		// This is a plain prefix test on FullName, so "UnityEngine" and "System.Core" match.
		// "Microsoft" matches only when a dot follows it.
		if( name.StartsWith("System") || name.StartsWith("Unity") || name.StartsWith("Microsoft.") )
		{
			return true;
		}
		return false;
	}

	// 標準ライブラリ以外のアセンブリ一覧
	public static List<Assembly> GetAssemblies()
	{
		var list = new List<Assembly>();
		foreach( var assembly in System.AppDomain.CurrentDomain.GetAssemblies() )
		{
			if( IsStandardAssembryName( assembly.FullName ) ) continue;
			list.Add( assembly );
		}
		return list;
	}

	public static bool IsEnableEamusement()
	{
		// Returns true only when both CynebexInstance.isActive and isEa3Boot hold.
		if( !CynebexInstance.isActive ) return false;
		if( !CynebexInstance.isEa3Boot ) return false;
		return true;
	}
}
