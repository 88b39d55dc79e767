using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace NorriLix
{
	public class BentoConfig
	{
	}

	/// <summary>
	/// Reads the config of a type from the Resources text Config/TypeName once, then answers from the cache.
	/// </summary>
	public static class Local
	{
		static Dictionary<Type, BentoConfig> configs = new Dictionary<Type, BentoConfig>();

		public static BentoConfig GetConfig(Type _type)
		{
			BentoConfig config;
			if (!configs.TryGetValue(_type, out config))
			{
				TextAsset asset = Resources.Load<TextAsset>("Config/" + _type.Name);
				using (StringReader reader = new StringReader(asset.text))
					config = (BentoConfig)new XmlSerializer(_type).Deserialize(reader);
				configs[_type] = config;
			}
			return config;
		}
	}
}
