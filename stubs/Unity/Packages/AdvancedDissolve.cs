// Stand-in of the dissolve shader plug-in (AmazingAssets.AdvancedDissolve): controllers hold their materials and cutout type; keywords are set on materials; property names are plain strings.
using System;
using System.Linq;
using UnityEngine;

namespace AmazingAssets.AdvancedDissolve
{
	public partial class AdvancedDissolveController : MonoBehaviour
	{
		public Material[] materials = new Material[0];
		public virtual void ForceUpdateShaderData() { }
	}
	public partial class AdvancedDissolveGeometricCutoutController : AdvancedDissolveController
	{
		public AdvancedDissolveKeywords.CutoutGeometricType type = AdvancedDissolveKeywords.CutoutGeometricType.Plane;
	}

	/// <summary>Each enum value stands for one material keyword: "_AD_" + enum name + "_" + value name, upper case.</summary>
	public static partial class AdvancedDissolveKeywords
	{
		public enum State { Enabled }
		public enum CutoutStandardSource { None, BaseAlpha, CustomMap1, CustomMap2, CustomMap3, TwoCustomMaps, ThreeCustomMaps, UserDefined }
		public enum EdgeBaseSource { None, CutoutStandard, CutoutGeometric, All }
		public enum CutoutGeometricType { None, XYZ, Plane, Sphere, Cube, Capsule, ConeSmooth }

		static string Keyword<T>(T value) where T : struct, Enum => ("_AD_" + typeof(T).Name + "_" + value).ToUpperInvariant();
		public static void SetKeyword<T>(Material material, T value, bool enabled) where T : struct, Enum
		{
			if (material == null) return;
			if (enabled) material.EnableKeyword(Keyword(value)); else material.DisableKeyword(Keyword(value));
		}
		/// <summary>The value whose keyword the material has enabled; the first value when none.</summary>
		public static void GetKeyword<T>(Material material, out T value) where T : struct, Enum
		{
			var all = (T[])Enum.GetValues(typeof(T));
			value = material == null ? all[0] : all.FirstOrDefault(v => material.IsKeywordEnabled(Keyword(v)));
		}
	}

	public static partial class AdvancedDissolveProperties
	{
		public static partial class Cutout
		{
			public static partial class Standard
			{
				public const string dissolveClip = "_AdvancedDissolveCutoutStandardClip";
				public const string resolution1Map = "_AdvancedDissolveCutoutStandardMap1";
				public const string resolution1Tiling = "_AdvancedDissolveCutoutStandardMap1Tiling";
				public const string resolution1Offset = "_AdvancedDissolveCutoutStandardMap1Offset";
				public const string resolution1Scroll = "_AdvancedDissolveCutoutStandardMap1Scroll";
				public const string resolution1MapIntensity = "_AdvancedDissolveCutoutStandardMap1Intensity";
				public const string resolution1MapChannel = "_AdvancedDissolveCutoutStandardMap1Channel";
				public const string resolution1MapInvert = "_AdvancedDissolveCutoutStandardMap1Invert";
			}
		}
		public static partial class EdgeBase
		{
			public static partial class Geometric
			{
				public const string edgeWidth = "_AdvancedDissolveEdgeBaseWidthGeometric";
				public const string edgeShape = "_AdvancedDissolveEdgeBaseShape";
				public const string edgeColor = "_AdvancedDissolveEdgeBaseColor";
				public const string edgeColorIntensity = "_AdvancedDissolveEdgeBaseColorIntensity";
			}
		}
	}
}
