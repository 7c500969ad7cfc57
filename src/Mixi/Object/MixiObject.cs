using System;
using System.Collections;
using System.Xml.Serialization;

namespace Mixi.Object
{
	public delegate void LogUpdateHandler(string line);

	public enum MixiObjectType
	{
		TAB,
		FOLDER,
		FACTORY,
		COMMUNITY,
		DIARY,
		BBS
	}

	/// <summary>
	/// A named value of a MixiObject, such as Url, in the form XmlSerializer writes.
	/// </summary>
	public class MixiObjectValue
	{
		[XmlAttribute]
		public string Key;
		[XmlText]
		public string Value;
	}

	/// <summary>
	/// An item of the sidebar's tree. A leaf has no children.
	/// </summary>
	[XmlInclude(typeof(MixiObjectComponent))]
	[XmlInclude(typeof(MixiObjectFactoryFolder))]
	public class MixiObject
	{
		public string Name;
		public MixiObjectType Type;
		public bool Visited = false;
		[XmlArrayItem(typeof(MixiObjectValue))]
		public ArrayList Values = new ArrayList();

		public MixiObject()
		{
		}

		public MixiObject(string name, MixiObjectType type)
		{
			this.Name = name;
			this.Type = type;
		}

		[XmlIgnore]
		public virtual bool IsLeaf
		{
			get { return true; }
		}

		[XmlIgnore]
		public virtual ArrayList Children
		{
			get { return new ArrayList(); }
		}

		/// <summary>
		/// A value that was never set is null.
		/// </summary>
		public string this[string key]
		{
			get
			{
				foreach(MixiObjectValue v in Values)
				{
					if(v.Key == key)
						return v.Value;
				}
				return null;
			}
			set
			{
				foreach(MixiObjectValue v in Values)
				{
					if(v.Key == key)
					{
						v.Value = value;
						return;
					}
				}
				MixiObjectValue nv = new MixiObjectValue();
				nv.Key = key;
				nv.Value = value;
				Values.Add(nv);
			}
		}
	}

	/// <summary>
	/// A MixiObject with children.
	/// </summary>
	public class MixiObjectComponent : MixiObject
	{
		private ArrayList children = new ArrayList();
		public bool Expanded = false;

		public MixiObjectComponent()
		{
		}

		public MixiObjectComponent(string name, MixiObjectType type) : base(name, type)
		{
		}

		[XmlIgnore]
		public override bool IsLeaf
		{
			get { return false; }
		}

		[XmlArrayItem(typeof(MixiObject))]
		public override ArrayList Children
		{
			get { return children; }
		}
	}
}
