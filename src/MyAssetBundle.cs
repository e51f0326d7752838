using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The asset bundles the game downloaded (LoadMyAssetBundle) and the assets read from them. The
/// bundle files carry no assets here: an asset of bundle B named N is read from Resources at
/// "Bundles/B/N" (a view or a text file when one is there, else the engine's blank stand-in), so
/// the game runs without its art.
/// </summary>
public static class MyAssetBundle
{
	// Bundles downloaded and kept in memory, by name.
	private static Dictionary<string, byte[]> m_Bundles = new Dictionary<string, byte[]>();

	public static bool IsLoaded(string bundle)
	{
		return m_Bundles.ContainsKey(bundle);
	}

	public static void AddAssetBundle(string bundle, byte[] data)
	{
		m_Bundles[bundle] = data;
	}

	public static void UnloadAssetBundle(string bundle)
	{
		m_Bundles.Remove(bundle);
	}

	// Drops every downloaded bundle, so each is fetched again on its next Load.
	public static void CleanCache()
	{
		m_Bundles.Clear();
	}

	static string GetPath(string bundle, string name)
	{
		return "Bundles/" + bundle + "/" + name;
	}

	public static GameObject LoadPrefab(string bundle, string name)
	{
		return Resources.Load(GetPath(bundle, name)) as GameObject;
	}

	public static Texture LoadTexture(string bundle, string name)
	{
		Texture texture = Resources.Load(GetPath(bundle, name)) as Texture;
		if (texture == null)
			texture = new Texture2D(2, 2) { name = name };
		return texture;
	}

	public static UIAtlas LoadAtlas(string bundle, string name)
	{
		GameObject obj = LoadPrefab(bundle, name);
		if (obj == null)
			return null;
		return obj.GetComponent<UIAtlas>();
	}

	// "" when the bundle holds no such text.
	public static string LoadText(string bundle, string name)
	{
		TextAsset text = Resources.Load(GetPath(bundle, name)) as TextAsset;
		if (text == null)
			return string.Empty;
		return text.text;
	}

	// In the game this puts back the shaders of the bundle's materials; the stand-in draws nothing
	// and its objects have no materials to fix, so there is nothing to do.
	public static void ChangeShader(GameObject obj)
	{
	}

	// Likewise: switches an effect's shader to the black variant, which only changes how it looks.
	public static void ChangeFxEffectShaderBlack(GameObject obj)
	{
	}
}
