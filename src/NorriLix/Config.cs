/*
 * Data shapes for configuration types built on BentoConfig, covering score values, velocity
 * ranges, ordinal values and car tuning. CarData's Id is marked to serialize as an XML attribute.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace NorriLix
{
	public class ScoreConfig : BentoConfig
	{
		public int crash;
		public int item;

	}

	public class VelocityData
	{
		public int velocityMin;
		public int velocityMax;
		public int value;

	}
	public class VelocityConfig : BentoConfig
	{
		public List<VelocityData> velocity = new List<VelocityData> ();

	}

	public class OrdinalNumberData
	{
		public int index;
		public int value;

	}
	public class OrdinalNumberConfig : BentoConfig
	{
		public List<OrdinalNumberData> ordinalNumber = new List<OrdinalNumberData> ();

	}

	public class CarData
	{
		[XmlAttribute]
		public string Id;
		public string Name;
		public int MaxSpeed;
		public int MaxEngineTorque;
		public int MaxSteerAngleAtHiSpd;
		public int MaxBrakeTorque;
	}

	public class CarConfig : BentoConfig
	{
		public List<CarData> cars = new List<CarData> ();

		/// <summary>
		/// Linear search that returns the first car whose Id matches, or null if none does.
		/// </summary>
		public CarData GetCarDataById(string _id){
			foreach (var item in cars) {
				if(item.Id == _id){
					return item;
				}
			}

			return null;
		}
	}

}
