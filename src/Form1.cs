/*
 * A Windows Forms viewer that loads an XML file in the BIX-pp 1.0 layout and plots one recorded
 * item against the day number. Loading through the File menu clears two fixed-size string tables,
 * checks the version text, and fills one table with item definitions. It then fills the other with
 * per-day values keyed by day number and lists every DataItem definition in the list box. Choosing
 * a list entry takes that entry's definition number and plots that column of the day table, one
 * point per day up to daysIndex. The two tables and daysIndex are the only state the two handlers
 * share, so a selection plots data only after a successful load.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Xml;


namespace BixEnvironmentViewer
{
	//--------------
	//メインフォーム
	//-------------
	public class Form1 : System.Windows.Forms.Form
	{

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem M_FLoad;
		private System.Windows.Forms.OpenFileDialog CDlog;
		private System.Windows.Forms.ListBox EnvironList;

		/// <summary>
		/// Day number of the last record read, not the largest one; the chart plots days 0 through
		/// this value.
		/// </summary>
		private int daysIndex;
		/// <summary>
		/// Column 0 holds the definition element's name (DataItem or EventItem), 1 its number, 2
		/// its label, and 3 the unit text, set for DataItem only.
		/// </summary>
		private string[,] RecDif = new string[100,4];		//最大100データの定義差分情報
		/// <summary>
		/// Row is the day number and column the definition number, so both must stay within 0-365
		/// and 0-99. Column 0 repeats the day number, and EventItem cells hold "True".
		/// </summary>
		private string[,] RecItem = new string[366,100];	//1,2月なら最大で62データ保持するので
		private AxOlectraChart2D.AxChart2D Chart2D;		//366日と余裕をもっておく

		private System.ComponentModel.Container components = null;
		
		//コンストラクタ
		public Form1()
		{
			InitializeComponent();
		}

		//終了するとき
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
			this.CDlog = new System.Windows.Forms.OpenFileDialog();
			this.EnvironList = new System.Windows.Forms.ListBox();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.M_FLoad = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.Chart2D = new AxOlectraChart2D.AxChart2D();
			((System.ComponentModel.ISupportInitialize)(this.Chart2D)).BeginInit();
			this.SuspendLayout();
			// 
			// CDlog
			// 
			this.CDlog.Filter = "XML for BIX-pp(.xml)|*.xml";
			// 
			// EnvironList
			// 
			this.EnvironList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.EnvironList.ItemHeight = 15;
			this.EnvironList.Items.AddRange(new object[] {
															 ""});
			this.EnvironList.Location = new System.Drawing.Point(616, 8);
			this.EnvironList.Name = "EnvironList";
			this.EnvironList.Size = new System.Drawing.Size(200, 679);
			this.EnvironList.TabIndex = 1;
			this.EnvironList.SelectedIndexChanged += new System.EventHandler(this.EnvironList_SelectedIndexChanged);
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem1});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				   this.M_FLoad,
																				   this.menuItem3,
																				   this.menuItem4});
			this.menuItem1.Text = "File";
			// 
			// M_FLoad
			// 
			this.M_FLoad.Index = 0;
			this.M_FLoad.Text = "File Load";
			this.M_FLoad.Click += new System.EventHandler(this.M_FLoad_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 1;
			this.menuItem3.Text = "-";
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 2;
			this.menuItem4.Text = "Exit";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
			// 
			// Chart2D
			// 
			this.Chart2D.Enabled = true;
			this.Chart2D.Location = new System.Drawing.Point(8, 8);
			this.Chart2D.Name = "Chart2D";
			this.Chart2D.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("Chart2D.OcxState")));
			this.Chart2D.Size = new System.Drawing.Size(592, 688);
			this.Chart2D.TabIndex = 2;
			this.Chart2D.ModifyEnd += new System.EventHandler(this.Chart2D_ModifyEnd);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(7, 15);
			this.ClientSize = new System.Drawing.Size(832, 704);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.Chart2D,
																		  this.EnvironList});
			this.Menu = this.mainMenu1;
			this.Name = "Form1";
			this.Text = "BixEnvironment　環境データビューワ";
			((System.ComponentModel.ISupportInitialize)(this.Chart2D)).EndInit();
			this.ResumeLayout(false);

		}

		//-------------
		// メイン処理
		//-------------
		[STAThread]
		static void Main() 
		{
			// Run blocks until the form closes; the STA attribute on Main suits the COM-based
			// chart control.
			System.Windows.Forms.Application.Run(new Form1());
		}
		

		//-----------
		// ファイル読み込み
		//-----------
		private void M_FLoad_Click(object sender, System.EventArgs e)
		{
			int DifMax = 0,ItemMax = 0,IndexLong = 0;
			int i,j,sum,k;
			int indexDay=0;
			string itemIndex;

			if (CDlog.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			XmlDocument doc = new XmlDocument();
			// With no resolver, external DTDs and entities are not fetched while loading.
			doc.XmlResolver = null;
			
			//セル初期化
			for( i=0 ; i <= 99 ; i++)
			{
				for( j=0 ; j <= 3 ; j++)
				{
					RecDif[i,j] = null;
				}
			}
		
			// Both tables are wiped so that values from a previously loaded file cannot show
			// through.
			for( i=0 ; i <= 365 ; i++)
			{
				for( j = 0; j <= 99 ; j++)
				{
					RecItem[i,j] = null;
				}
			}
		
			try
			{	
				doc.Load(CDlog.FileName);
				
				//BIX-ppデータで	ない場合にはエラー
				System.Xml.XmlNode fundamentaNode = doc.DocumentElement.ChildNodes.Item(0);
				if (fundamentaNode.ChildNodes.Item(0).InnerText != "1.0")
				{
					MessageBox.Show("このファイルはBIX-pp Version 1.0ではありません",
						"環境ビューワ",MessageBoxButtons.OK,MessageBoxIcon.Stop);
					// The thrown exception lands in the general catch, so the user sees this
					// message and then the generic error box.
					throw new Exception();	//例外処理へ投げる
				}
				
				
				//-------------
				//	定義を読み込む  
				//-------------
				if (fundamentaNode.ChildNodes.Item(3).LocalName == "Complete")
				{
					IndexLong = 7;
				}
				else
				{
					IndexLong = 6;
				}
				DifMax = fundamentaNode.ChildNodes.Item(IndexLong).ChildNodes.Count;

				for( i=0 ; i <= DifMax - 1  ; i++)
				{
					RecDif[i,0] = fundamentaNode.ChildNodes.Item(IndexLong).ChildNodes.Item(i).LocalName;
					RecDif[i,1] = fundamentaNode.ChildNodes.Item(IndexLong).ChildNodes.Item(i).ChildNodes.Item(0).InnerText;
					RecDif[i,2] = fundamentaNode.ChildNodes.Item(IndexLong).ChildNodes.Item(i).ChildNodes.Item(1).InnerText;
					if (fundamentaNode.ChildNodes.Item(IndexLong).ChildNodes.Item(i).LocalName == "DataItem")
					{
						RecDif[i,3] = fundamentaNode.ChildNodes.Item(IndexLong).ChildNodes.Item(i).ChildNodes.Item(2).InnerText;
					}
				}


				//----------------------------------------
				//	実データを読む *用途によって処理を変更する
				//----------------------------------------
				//能動的環境データで1日あたりのデータ数を表示する
				IndexLong = IndexLong + 1;
				ItemMax = fundamentaNode.ChildNodes.Item(IndexLong).ChildNodes.Count;
				for(i=0;i<=ItemMax -1;i++)
				{
					sum = fundamentaNode.ChildNodes.Item(IndexLong).ChildNodes.Item(i).ChildNodes.Count;
					// A day number above 365 makes the RecItem index fail, which ends loading in
					// the general catch.
					indexDay = Convert.ToInt16(fundamentaNode.ChildNodes.Item(IndexLong).ChildNodes.Item(i).ChildNodes.Item(0).InnerText);
					RecItem[indexDay,0] = indexDay.ToString();
					// Children after the first are items, each with its number first and its value
					// second.
					for( j=0 ; j < sum - 1 ; j++)
					{
						itemIndex = fundamentaNode.ChildNodes.Item(IndexLong).ChildNodes.Item(i).ChildNodes.Item(j+1).ChildNodes.Item(0).InnerText;

						//指定された値が見つかるまで繰り返す
						for( k=0 ; k <= DifMax - 1 ; k++)
						{
							if (itemIndex == RecDif[k,1])
							{
								if (RecDif[k,0] == "EventItem")
								{
									// The item number is used directly as the column, e.g. item
									// "12" on day 40 fills RecItem[40,12].
									RecItem[indexDay,Convert.ToInt16(itemIndex)] = "True";
								}
								else
								{
									RecItem[indexDay,Convert.ToInt16(itemIndex)] = fundamentaNode.ChildNodes.Item(IndexLong).ChildNodes.Item(i).ChildNodes.Item(j+1).ChildNodes.Item(1).InnerText;
								}
							}
						}
					}
				}
				this.daysIndex = indexDay;
				//-----------------------------
				//	定義名を登録する  *用途によって変更する
				//-----------------------------
				string labelItem;
				EnvironList.Items.Clear();
				for( i=0 ; i <= DifMax - 1 ; i++)
				{
					if (RecDif[i,0] == "DataItem")
					{
						// The selection handler reads the first two characters as the number. "5
						// Temp" yields "5 ", which parses as 5 because trailing spaces are
						// allowed.
						labelItem = RecDif[i,1] + " " + RecDif[i,2];
						EnvironList.Items.Add(labelItem);
					}
				}
				
				
			}
			
			catch (XmlException)	//XML切断エラー
			{
				MessageBox.Show("このファイルはXMLファイルではありません",
					"環境ビューワ",MessageBoxButtons.OK,MessageBoxIcon.Stop);

			}
			catch (Exception)	//それ以外のエラー
			{
				MessageBox.Show("何らかのエラーが発生しました",
					"環境ビューワ",MessageBoxButtons.OK,MessageBoxIcon.Stop);
			}


			
		}

		//------------
		// リストで項目選択
		//------------
		private void EnvironList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Clearing the list during a load can raise this event with nothing selected.
			if (EnvironList.SelectedItem == null)
			{
				return;
			}
			try
			{
				int DefValue = 0,uLoop =0;
				string DisLabel;

				//クリックした値に相当する定義値情報を取得する
				DisLabel = EnvironList.SelectedItem.ToString();
				DefValue = Convert.ToInt16(DisLabel.Substring(0,2));

				//そのタイトル情報を貼り付け
				Chart2D.Header.Text.Text = DisLabel;

				for(uLoop =0 ; uLoop <= 99 ; uLoop++)
				{
					// All 100 rows are scanned, so the last match sets the axis title.
					if (DefValue == Convert.ToInt16(RecDif[uLoop,1]))
					{
						Chart2D.ChartArea.Axes[2].Title.Text = RecDif[uLoop,3];
					}
				}

						
				//最大値の値を取り得る値以上にしておき、相対値での表示を防ぐ
				Chart2D.ChartArea.Axes[1].DataMax._Value = 0;

				// Dropping to zero points and zero series clears the previous plot before it is
				// resized.
				Chart2D.ChartGroups[1].Data.set_NumPoints(1,0);
				Chart2D.ChartGroups[1].Data.NumSeries = 0;			//グラフの表示エリアをクリア
				Chart2D.ChartGroups[1].Data.NumSeries = 1;
				Chart2D.ChartArea.Axes[1].DataMax._Value = daysIndex + 1;
				// For example, daysIndex 59 gives 60 points with x values 1 to 60 and an axis
				// maximum of 60.
				Chart2D.ChartGroups[1].Data.set_NumPoints(1,daysIndex + 1);

				// Day uLoop - 1 takes point uLoop, and x carries the day position, 1-based.
				for(uLoop = 1 ; uLoop <= daysIndex + 1 ; uLoop++)
				{
					Chart2D.ChartGroups[1].Data.set_x(1,uLoop,uLoop);
					if (RecItem[uLoop -1,DefValue] == null  )
					{
						// A day with no value gets a y of 1e308, a hole in the line.
						Chart2D.ChartGroups[1].Data.set_y(1,uLoop,1e308);
					}
					else
					{
						// A value that is not numeric throws here and shows the generic error.
						Chart2D.ChartGroups[1].Data.set_y(1,uLoop,Convert.ToDouble(RecItem[uLoop-1,DefValue]));
					}
				}
				Chart2D.ChartArea.Axes[1].DataMin._Value = 0;


			}
			catch (Exception)	//それ以外のエラー
			{
				MessageBox.Show("何らかのエラーが発生しました",
					"環境ビューワ",MessageBoxButtons.OK,MessageBoxIcon.Stop);
			}

		}

		private void Chart2D_ModifyEnd(object sender, System.EventArgs e)
		{
		
		}

		//-----------
		// 終了
		//-----------
		private void menuItem4_Click(object sender, System.EventArgs e)
		{
			// Closing the only form ends Application.Run in Main.
			this.Close();
		}
	}
}
