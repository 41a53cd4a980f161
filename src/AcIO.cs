/*
 * Defines abstract I/O access by integer key, with name-based overloads that translate names
 * through AcIOKey.GetKey. GetIO finds the concrete implementation by reflection. It scans
 * non-standard assemblies for static non-public methods marked AcIOGetter, invokes each with no
 * arguments and caches the first non-null AcIO it gets.
 */
using System;


/// <summary>
/// IOのゲッターメソッドに付けるAttribute
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class AcIOGetterAttribute : Attribute { }

// 環境に依存した I/O 処理です。
public abstract class AcIO
{
	public abstract AcBitValue		GetDigital( int key );
	public abstract AcCountValue	GetCount( int key );
	public abstract void			SetCount( int key, int count );

	public virtual AcBitValue GetDigital(string name)
	{
		return GetDigital(AcIOKey.GetKey(name));
	}
	public virtual AcCountValue GetCount(string name)
	{
		return GetCount(AcIOKey.GetKey(name));
	}
	public virtual void SetCount(string name, int count)
	{
		SetCount(AcIOKey.GetKey(name), count);
	}

	public static AcIO GetIO()
	{
		// The instance is cached only once a getter returns non-null. Until then, every call
		// repeats the full scan.
		if (io != null) return io;
		foreach (var a in AcFrameUtility.GetAssemblies())
		{
			foreach (var t in a.GetTypes())
			{
				if (!t.IsClass) continue;
				// These flags select only static non-public methods, so a public getter method
				// marked AcIOGetter is never found.
				var mis =  t.GetMethods(System.Reflection.BindingFlags.InvokeMethod
									| System.Reflection.BindingFlags.Static
									| System.Reflection.BindingFlags.NonPublic);
				foreach (var mi in mis)
				{
					if (mi.GetCustomAttributes(typeof(AcIOGetterAttribute), true).Length == 0) continue;
					io = mi.Invoke(null, null) as AcIO;
					// The first non-null result ends the search.
					if(io != null) return io;
				}
			}
		}
		return io;
	}
	private static AcIO io;
}
