/*
 * Turns ListView content into HTML. The single-cell overloads escape the text with
 * XmlHelper.ConvertText2Xml, replace umlauts and ß with named entities from a lazily filled table,
 * then wrap the text in bold, italic, font-color and aligned div tags. The table overload writes a
 * header row from the column captions, then one row per item, either as one spanning cell or as
 * one cell per subitem, and each cell gets its own background color.
 */
using System;
using System.Windows.Forms;
using System.Collections;

namespace Evberen.XO.Utility.Files.Html
{
	/// <summary>
	/// Noch nicht offiziell zur Verwendung feigegeben!
	/// </summary>
	public class HtmlGenerator
	{		
		private HtmlGenerator
			()
		{
		}

		/// <summary>
		/// Shared by all calls; once filled, it holds seven character-to-entity pairs.
		/// </summary>
		private static Hashtable replaceTable = new Hashtable(10);

		private static void InitReplaceTable
			()
		{
			replaceTable.Add("ä", "&auml;");
			replaceTable.Add("ö", "&ouml;");
			replaceTable.Add("ü", "&uuml;");

			replaceTable.Add("Ä", "&Auml;");
			replaceTable.Add("Ö", "&Ouml;");
			replaceTable.Add("Ü", "&Uuml;");

			replaceTable.Add("ß", "&szlig;");
		}

		public static string GetHtml
			(string text, bool bold, bool italic, HorizontalAlignment horizontalAlignment, System.Drawing.Color foreColor)
		{
			// The Count check keeps InitReplaceTable from running twice, since Hashtable.Add
			// throws on a duplicate key.
			if ( replaceTable.Count == 0 )
			{
				InitReplaceTable();
			}

			// Empty or whitespace-only text becomes a non-breaking space so the cell still has
			// content; null text throws at Trim.
			if ( text.Trim().Length == 0 )
			{
				return "&nbsp;";
			}

			string modifiedText = Evberen.XO.Utility.Files.Xml.XmlHelper.ConvertText2Xml(text);

			foreach ( string key in replaceTable.Keys )
			{
				modifiedText = modifiedText.Replace(key, (string)replaceTable[key]);
			}

			// Tags nest from the inside out: bold, italic, red, right-aligned text gives <div
			// align="right"><font color="#ff0000"><i><b>text</b></i></font></div>.
			if ( bold )
			{
				modifiedText = "<b>" + modifiedText + "</b>";
			}

			if ( italic )
			{
				modifiedText = "<i>" + modifiedText + "</i>";
			}
			
			string colorValue = Evberen.XO.Utility.Conversion.HtmlColorConverter.TransformToHtml( foreColor);
			modifiedText = "<font color=\"" + colorValue + "\">" + modifiedText + "</font>";
			
			string horizontalAlignValue = "left";

			// Any other alignment, including Left, stays "left".
			if ( horizontalAlignment == HorizontalAlignment.Center )
			{
				horizontalAlignValue = "center";
			}
			else if ( horizontalAlignment == HorizontalAlignment.Right )
			{
				horizontalAlignValue = "right";
			}

			modifiedText = "<div align=\"" + horizontalAlignValue + "\">" + modifiedText + "</div>";

			return modifiedText;
		}

		public static string GetHtml
			(ListViewItem.ListViewSubItem subItem, ColumnHeader column)
		{
			// Font style and color come from the subitem, and alignment comes from the column.
			return GetHtml(
					subItem.Text, 
					subItem.Font.Bold,
					subItem.Font.Italic,
					column.TextAlign,
					subItem.ForeColor);
		}

		public static string GetHtml
			(ListViewItem item, ColumnHeader column)
		{
			return GetHtml(
				item.Text, 
				item.Font.Bold,
				item.Font.Italic,
				column.TextAlign,
				item.ForeColor);
		}

		public static string GetHtml
			(ListView listView, string headerColor, bool hasBorder, bool interpretUseItemStyleForSubItemsAsSingleLine)
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder(1000);

			// headerColor is written into the attribute as given, unlike the cell colors, which
			// pass through TransformToHtml.
			builder.Append("<table width=\"100%\" border=\"" + (hasBorder ? "1" : "0") + "\" cellpadding=\"2\" cellspacing=\"0\" style=\"border-collapse: collapse;\" bordercolor=\"#cccccc\">" + Environment.NewLine);
			builder.Append("<tr bgcolor=\"" + headerColor + "\">" + Environment.NewLine);

			foreach ( ColumnHeader column in listView.Columns )
			{
				string horizontalAlignValue = "left";

				if ( column.TextAlign == HorizontalAlignment.Center )
				{
					horizontalAlignValue = "center";
				}
				else if ( column.TextAlign == HorizontalAlignment.Right )
				{
					horizontalAlignValue = "right";
				}

				builder.Append("<td nowrap>" + Environment.NewLine +
					"<div align=\"" + horizontalAlignValue + "\"><b>" + Evberen.XO.Utility.Files.Xml.XmlHelper.ConvertText2Xml(column.Text) + "</b></div>" + Environment.NewLine +
					"</td>" + Environment.NewLine);
			}

			builder.Append("</tr>" + Environment.NewLine);

			foreach ( ListViewItem item in listView.Items )
			{
				builder.Append("<tr>" + Environment.NewLine);

				string backgroundColor = Evberen.XO.Utility.Conversion.HtmlColorConverter.TransformToHtml(item.BackColor);

				// In this case only item.Text is written, spanning all columns with the first
				// column's alignment, and the subitem texts are left out.
				if ( interpretUseItemStyleForSubItemsAsSingleLine && item.UseItemStyleForSubItems == true )
				{
					builder.Append("<td nowrap colspan=\"" + listView.Columns.Count.ToString() + "\" bgcolor=\"" + backgroundColor + "\">" + GetHtml(item, listView.Columns[0]) + "</td>" + Environment.NewLine);
				}
				else
				{
					int i = 0;
					foreach ( ListViewItem.ListViewSubItem subItem in item.SubItems )
					{
						// Subitems beyond the column count are dropped, and an item with fewer
						// subitems gets fewer cells.
						if ( i >= listView.Columns.Count )
						{
							break;
						}

						// Each cell takes the back color of its own subitem, replacing the item
						// color read above.
						backgroundColor = Evberen.XO.Utility.Conversion.HtmlColorConverter.TransformToHtml(subItem.BackColor);
						builder.Append("<td nowrap bgcolor=\"" + backgroundColor + "\">" + GetHtml(subItem, listView.Columns[i]) + "</td>" + Environment.NewLine);
						i++;
					}
				}

				builder.Append("</tr>" + Environment.NewLine);
			}

			builder.Append("</table>" + Environment.NewLine);

			return builder.ToString();
		}
	}
}
