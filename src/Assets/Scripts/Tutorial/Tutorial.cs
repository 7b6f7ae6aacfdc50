/*
 * XML-serializable model of the tutorial data: a Tutorials root holds Module elements, each with a
 * name, order, type, index and popups whose buttons carry a label and a type.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BravoVel.Tutorial
{
	[XmlRoot("Tutorials")]
	public class Tutorials
	{
		[XmlElement("Module")]
		public List<Module> modules;
	}

	public class Module
	{
		[XmlElement("Name")]
		public string Name { get; set; }
		[XmlElement("ModuleOrder")]
		public ModuleOrder Order { get; set; }
		[XmlElement("ModuleType")]
		public ModuleType Type { get; set; }
		[XmlElement("Popup")]
		public List<Popup> Popup { get; set; }
		[XmlElement("Index")]
		public int Index { get; set; }
		/// <summary>
		/// Completion is never read from XML; TutorialSystem fills it from saved preferences, 1 for
		/// done and 0 for pending.
		/// </summary>
		[XmlIgnore]
		public int Complete{get;set;}

	}

	public class Button
	{
		[XmlElement("Description")]
		public string Description { get; set; }
		[XmlElement("ButtonType")]
		public ButtonType ButtonType { get; set; }
	}

	public class Popup
	{
		[XmlElement("Description")]
		public string Description { get; set; }
		[XmlElement("Button")]
		public List<Button> Buttons { get; set; }
	}
}
