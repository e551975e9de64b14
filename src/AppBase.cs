/*
 * Gives subclasses lazily loaded, cached access to the Config and Assets resource objects, loaded
 * by name from Resources on first use.
 */
using UnityEngine;

public class AppBase : MonoBehaviour
{
	#region FIELDS

	//cache references
	private Resources_Config config;
	private Resources_Assets assets;

	#endregion

	#region PROPERTIES

	public Resources_Config Config
	{
		get
		{
			// If the load or the as-cast yields null, the field stays null and the load is retried
			// on every later access.
			if (config == null)
			{
				config = Resources.Load("Config") as Resources_Config;
			}

			return config;
		}
	}

	public Resources_Assets Assets
	{
		get
		{
			if (assets == null)
			{
				assets = Resources.Load("Assets") as Resources_Assets;
			}

			return assets;
		}
	}

	#endregion
}
