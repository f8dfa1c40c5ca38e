/*
 * Drives Form1 through its menu items and list box while a Windows Forms timer answers the Open
 * dialog and closes each message box, reading the box's text from its private msgbox_text field.
 * Bix writes a temporary XML file in the layout Form1 reads, and Field reads Form1's private
 * controls by reflection. Each test shows a new form and disposes it when done, except the exit
 * test, where the menu itself ends the form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AxOlectraChart2D;
using Xunit;

namespace BixEnvironmentViewer.Tests
{
	// Drives Form1 as its user does: menu items clicked, the open dialog and the message boxes answered from a timer.
	public class ViewerTests
	{
		/// <summary>
		/// Expected after another error or alone: a wrong version yields the version message and
		/// then this one, and a value that is not a number yields this one only.
		/// </summary>
		const string General = "何らかのエラーが発生しました";

		static T Field<T>(Form1 form, string name)
		{
			return (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
		}

		static IEnumerable<Control> All(Control parent)
		{
			// Recursive and depth-first, so controls nested inside panels of the Open dialog are
			// reached as well.
			return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
		}

		// Runs act; answers the open dialog with path (null: Cancel) and closes each message box, returning their texts.
		static List<string> Answer(Action act, string path = null)
		{
			List<string> messages = new List<string>();
			bool answered = false;
			// A Windows Forms timer ticks on the UI thread, so it still fires while act is blocked
			// inside a modal dialog's own message loop.
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				// The form opened last is the modal one on top.
				Form top = Application.OpenForms.Cast<Form>().LastOrDefault();
				if (top != null && top.Text == "Open" && !answered)
				{
					// Set before clicking, so a dialog still open on the next tick is not answered
					// twice.
					answered = true;
					if (path != null)
					{
						// The file name box is the only editable (DropDown) combo box the search
						// expects to find first.
						All(top).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
					}
					All(top).OfType<Button>().First(b => b.Text == (path == null ? "Cancel" : "Open")).PerformClick();
				}
				else if (top != null && top.Text == "環境ビューワ" && top.Visible)
				{
					messages.Add((string)top.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(top));
					top.Close();
				}
			};
			timer.Start();
			act();
			// act has returned, so every dialog it opened is closed; disposing stops further
			// ticks.
			timer.Dispose();
			return messages;
		}

		static List<string> Load(Form1 form, string path)
		{
			return Answer(() => Field<MenuItem>(form, "M_FLoad").PerformClick(), path);
		}

		// A file in the layout that M_FLoad_Click reads: the version at 0, Complete at 3 or not, then definitions and days.
		static string Bix(string version, bool complete, string defs, string days)
		{
			string path = Path.GetTempFileName();
			File.WriteAllText(path, "<BIXpp><F><Version>" + version + "</Version><A/><B/>" + (complete ? "<Complete/>" : "")
				+ "<C/><D/><E/><Defs>" + defs + "</Defs><Days>" + days + "</Days></F></BIXpp>");
			return path;
		}

		const string Defs = "<DataItem><N>1</N><Name>気温</Name><U>℃</U></DataItem><EventItem><N>2</N><Name>灌水</Name></EventItem>"
			+ "<DataItem><N>12</N><Name>湿度</Name><U>%</U></DataItem>";

		static Form1 Open()
		{
			Form1 form = new Form1();
			form.Show();
			return form;
		}

		static string[] Listed(Form1 form)
		{
			return Field<ListBox>(form, "EnvironList").Items.Cast<object>().Select(o => o.ToString()).ToArray();
		}

		[Fact]
		public void StartShowsFileMenuChartAndList()
		{
			using (Form1 form = Open())
			{
				MenuItem file = form.Menu.MenuItems[0];
				Assert.Equal("File", file.Text);
				Assert.Equal(new[] { "File Load", "-", "Exit" }, file.MenuItems.Cast<MenuItem>().Select(m => m.Text));
				// Both must be direct children of the form, not nested in another control.
				Assert.Contains(Field<AxChart2D>(form, "Chart2D"), form.Controls.Cast<Control>());
				Assert.Contains(Field<ListBox>(form, "EnvironList"), form.Controls.Cast<Control>());
			}
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void FileLoadListsDataItemsInFileOrder(bool complete)
		{
			using (Form1 form = Open())
			{
				// An empty result means no message box appeared, whether or not Complete is
				// present.
				Assert.Empty(Load(form, Bix("1.0", complete, Defs, "<Day><D>0</D><I><N>1</N><V>3</V></I></Day>")));
				// Only data items are listed, as "N Name", in file order; event item 2 is left
				// out.
				Assert.Equal(new[] { "1 気温", "12 湿度" }, Listed(form));
			}
		}

		[Fact]
		public void FileLoadErrorsShowTheirMessagesAndCancelKeepsTheList()
		{
			using (Form1 form = Open())
			{
				string notXml = Path.GetTempFileName();
				File.WriteAllText(notXml, "not xml");
				Assert.Equal(new[] { "このファイルはXMLファイルではありません" }, Load(form, notXml));
				Assert.Equal(new[] { "このファイルはBIX-pp Version 1.0ではありません", General }, Load(form, Bix("0.9", true, Defs, "")));

				Load(form, Bix("1.0", false, Defs, "<Day><D>0</D></Day>"));
				// Cancel shows nothing and leaves the list from the previous load untouched.
				Assert.Empty(Load(form, null));
				Assert.Equal(new[] { "1 気温", "12 湿度" }, Listed(form));
			}
		}

		[Fact]
		public void PickingAnItemChartsItsValuePerDay()
		{
			string days = "<Day><D>0</D><I><N>1</N><V>10</V></I><I><N>12</N><V>50</V></I></Day>"
				+ "<Day><D>1</D><I><N>1</N><V>11</V></I><I><N>2</N></I></Day>"
				+ "<Day><D>2</D><I><N>1</N><V>12.5</V></I></Day>"
				+ "<Day><D>3</D><I><N>3</N><V>x</V></I></Day>"
				+ "<Day><D>4</D><I><N>1</N><V>14</V></I><I><N>12</N><V>60</V></I></Day>";
			using (Form1 form = Open())
			{
				Load(form, Bix("1.0", true, Defs + "<DataItem><N>3</N><Name>状態</Name><U>-</U></DataItem>", days));
				ListBox list = Field<ListBox>(form, "EnvironList");
				AxChart2D chart = Field<AxChart2D>(form, "Chart2D");
				ChartData data = chart.ChartGroups[1].Data;

				Assert.Empty(Answer(() => list.SelectedIndex = 0));
				Assert.Equal("1 気温", chart.Header.Text.Text);
				Assert.Equal("℃", chart.ChartArea.Axes[2].Title.Text);
				Assert.Equal(0, chart.ChartArea.Axes[1].DataMin._Value);
				// Five days in the file give an x range of 0 to 5.
				Assert.Equal(5, chart.ChartArea.Axes[1].DataMax._Value);
				// One point a day, x the day + 1; day 3 has no value for item 1 and is a hole.
				Assert.Equal(new double[] { 1, 2, 3, 4, 5 }, Enumerable.Range(1, data.get_NumPoints(1)).Select(p => data.get_x(1, p)));
				// 1e308 is AxChart2D.Hole, so day 3 breaks the drawn line.
				Assert.Equal(new[] { 10, 11, 12.5, 1e308, 14 }, Enumerable.Range(1, data.get_NumPoints(1)).Select(p => data.get_y(1, p)));

				// Another item replaces the points: 12 has values on days 0 and 4 alone.
				Assert.Empty(Answer(() => list.SelectedIndex = 1));
				Assert.Equal("%", chart.ChartArea.Axes[2].Title.Text);
				// The point count stays one per day; days without item 12 become holes.
				Assert.Equal(new[] { 50, 1e308, 1e308, 1e308, 60 }, Enumerable.Range(1, data.get_NumPoints(1)).Select(p => data.get_y(1, p)));

				// Item 3 has "x" on day 3, which is not a number.
				Assert.Equal(new[] { General }, Answer(() => list.SelectedIndex = 2));
			}
		}

		[Fact]
		public void ExitClosesTheWindow()
		{
			Form1 form = Open();
			Field<MenuItem>(form, "menuItem4").PerformClick();
			// Exit disposes the form, which is why no using block is needed here.
			Assert.True(form.IsDisposed);
		}
	}
}
