/*
 * Holds a list of strings with one selected value and stores both as XML. Setting SelectedItem
 * appends any new non-empty value to Items. Load merges the saved items into the current list
 * without duplicates and sorts it. It then restores the selection through that same setter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Syteto.SqlScriptor.DataModel
{
    public class ListWithSelection
    {
		public List<string> Items { get; set; }
		public ListWithSelection()
		{
			Items = new List<string>();
		}

		private string selected;
		public string SelectedItem 
		{ 
			get { return selected; }
			set
			{
				selected = value;
				if ((!string.IsNullOrEmpty(selected))&&(!Items.Contains(selected)))
				{
					Items.Add(selected);
				}
			}
		}

		public void Save(XmlWriter writer, string elementName)
		{
			writer.WriteStartElement(elementName);
			writer.WriteStartElement("Items");
			foreach (string str in Items)
			{
				writer.WriteElementString("Item", str);
			}
			writer.WriteEndElement();
			if (!string.IsNullOrEmpty(SelectedItem))
			{
				writer.WriteElementString("Selected", SelectedItem);
			}

			writer.WriteEndElement();
		}

		public void Load(XmlNode xml, string elementName)
		{
			// A missing element leaves Items and the selection unchanged. Only the first matching
			// element is read.
			XmlNodeList mLists = xml.SelectNodes(elementName);
			if (mLists == null || mLists.Count < 1)
			{
				return;
			}
			XmlNode mList = mLists[0];

			XmlNodeList mItems = mList.SelectNodes("Items");
			if ((mItems != null) && (mItems.Count > 0))
			{
				XmlNode items = mItems[0];
				foreach (XmlNode n in items.ChildNodes)
				{
					string itm = n.InnerText;
					if (!Items.Contains(itm))
					{
						Items.Add(itm);
					}
				}
			}
			// Sorting happens before the selection is restored, so a saved selection that was not
			// among the items is appended after the sorted entries.
			Items.Sort();
			XmlNodeList mSel = mList.SelectNodes("Selected");
			if ((mSel != null) && (mSel.Count > 0))
			{
				SelectedItem = mSel[0].InnerText;
			}
		}
    }
}
