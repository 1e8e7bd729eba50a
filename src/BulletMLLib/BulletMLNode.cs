using System;
using System.Collections.Generic;
using System.Xml;
using Equationator;

namespace BulletMLLib
{
	/// <summary>
	/// Base of the nodes of a parsed BulletML pattern: an element with its type, label, value and children.
	/// </summary>
	public class BulletMLNode
	{
		public BulletMLNode ( ENodeName name )
		{
			Name = name;
		}

		public ENodeName Name { get; private set; }

		// The type attribute, none when absent
		public ENodeType NodeType { get; private set; }

		// The label attribute, empty when absent
		public string Label { get; private set; }

		// The name that a trigger element holds
		public string Text { get; private set; }

		public BulletMLNode Parent { get; private set; }

		public List<BulletMLNode> ChildNodes { get; private set; } = new List<BulletMLNode> ();

		// The expression of a direction, speed, wait, term, times, param, horizontal or vertical element
		BulletMLEquation Value { get; set; }

		/// <summary>
		/// Reads a bulletml document; an unknown element, type or expression throws.
		/// </summary>
		public static BulletMLNode Parse ( string xmlText )
		{
			var doc = new XmlDocument ();
			doc.LoadXml ( xmlText );
			BulletMLNode root = Read ( doc.DocumentElement, null );
			if (root.Name != ENodeName.bulletml)
				throw new FormatException ( "Not a bulletml document: " + root.Name );
			return root;
		}

		static BulletMLNode Read ( XmlElement element, BulletMLNode parent )
		{
			ENodeName name;
			if (!Enum.TryParse ( element.LocalName, out name ))
				throw new FormatException ( "Unknown BulletML element: " + element.LocalName );

			BulletMLNode node = ( name == ENodeName.accel ) ? new AccelNode () : new BulletMLNode ( name );
			node.Parent = parent;
			node.Label = element.GetAttribute ( "label" );
			string type = element.GetAttribute ( "type" );
			if (type.Length > 0)
				node.NodeType = ( ENodeType ) Enum.Parse ( typeof ( ENodeType ), type );

			foreach (XmlNode child in element.ChildNodes)
			{
				if (child is XmlElement)
					node.ChildNodes.Add ( Read ( ( XmlElement ) child, node ) );
			}

			string text = element.InnerText.Trim ();
			if (name == ENodeName.trigger)
			{
				node.Text = text;
			}
			else if (node.ChildNodes.Count == 0 && text.Length > 0)
			{
				node.Value = new BulletMLEquation ();
				node.Value.Parse ( text );
			}
			return node;
		}

		public float GetValue ( ParamDelegate paramCallback )
		{
			return Value.Solve ( paramCallback );
		}

		// The first child of that kind, null if none
		public BulletMLNode GetChild ( ENodeName name )
		{
			return ChildNodes.Find ( n => n.Name == name );
		}

		/// <summary>
		/// The element of that kind and label anywhere in the pattern; throws if there is none.
		/// </summary>
		public BulletMLNode FindLabelNode ( string label, ENodeName name )
		{
			BulletMLNode root = this;
			while (root.Parent != null)
				root = root.Parent;

			BulletMLNode found = root.Find ( label, name );
			if (found == null)
				throw new FormatException ( "No " + name + " labelled " + label );
			return found;
		}

		BulletMLNode Find ( string label, ENodeName name )
		{
			if (Name == name && Label == label)
				return this;

			foreach (BulletMLNode child in ChildNodes)
			{
				BulletMLNode found = child.Find ( label, name );
				if (found != null)
					return found;
			}
			return null;
		}
	}
}
