/*
 * Publishes the host's task list as a static framed HTML site over FTP: it writes the pages and
 * images into a fresh temporary folder, uploads that folder, then deletes it. CreateHTMLFile walks
 * the task rows depth-first, writing one entry per task into list.html and one page per task into
 * the items folder. A shared list of per-level flags tells printHTMLLines which connector images
 * to draw. UploadHTMLFile then copies the folder's three levels (top, images, items) into the
 * configured FTP directory and shows progress in a window.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Data;
using System.Net;

using RalneTor.FTP;

using Taskulon.PluginInterface;
using static Taskulon.Database.Tasks;

namespace Taskulon.PublishHTML
{
	class Publish
	{
		/// <summary>
		/// The steps must run in this order: the upload reads the files created first, and the
		/// folder is removed only after the upload returns. The folder is named temp followed by a
		/// new GUID and sits in the parent of the common application data folder, so each run gets
		/// its own folder.
		/// </summary>
		internal static void DoPublish(ITaskulon taskulon,PublishHTMLPlugin.Prefrences prefrences)
		{
			string HTMLFolder = Application.CommonAppDataPath + @"\..\temp" + Guid.NewGuid().ToString();

			CreateHTMLFile(taskulon,HTMLFolder);
			UploadHTMLFile(prefrences,HTMLFolder);
			RemoveHTMLFile(HTMLFolder);
		}
		private static void CreateHTMLFile(ITaskulon taskulon,string FolderName)
		{
			string indexFolder = FolderName + @"\";

			string itemsFolder = FolderName + @"\items\";

			string imgFolder = FolderName + @"\images\";

			Directory.CreateDirectory(FolderName);

			Directory.CreateDirectory(itemsFolder);

			Directory.CreateDirectory(imgFolder);

			writeHTMLFramesPage(indexFolder);

			makeHTMLImages(imgFolder);

			StreamWriter listSw = new StreamWriter(indexFolder + "list.html",false);

			writeHTMLHeader(listSw);

			// Root tasks are the rows with no ParentNodeID, taken in SortOrder; their descendants
			// are added by AddChildren.
			DataRow[] parentRows = taskulon.TasksDB.TaskList.Select("ParentNodeID is null","SortOrder ASC");

			for(int i=0;i<parentRows.Length;i++)
			{
				TaskListRow parentRow = (TaskListRow)parentRows[i];

				// Each root starts a new flag list whose entry 0 records whether more roots
				// follow. AddChildren pushes one entry per deeper level and pops it again, so when
				// a node is printed the list has one entry for each level from the root down to
				// that node.
				ArrayList dArray = new ArrayList();

				dArray.Add(i<parentRows.Length-1);

				printNodeHTML(parentRow,itemsFolder,listSw,dArray);

				AddChildren(1,parentRow,itemsFolder,listSw,dArray);

			}

			writeHTMLFooter(listSw);

			listSw.Close();
		}

		private static void AddChildren(int depth,TaskListRow myRow,string itemsFolder,StreamWriter mySw,ArrayList depthArray)
		{
			// Unlike the roots, the children are not re-sorted here; they come in the order the
			// row's child accessor returns.
			TaskListRow[] childRows = myRow.GetTaskListRows();

			for(int i=0;i<childRows.Length;i++)
			{
				TaskListRow childRow = childRows[i];

				// The flag for this child (does it have later siblings?) is pushed before it and
				// its subtree are printed and popped afterwards, so the next sibling sees the same
				// ancestor flags.
				depthArray.Add(i<childRows.Length-1);

				printNodeHTML(childRow,itemsFolder,mySw,depthArray);

				AddChildren(depth+1,childRow,itemsFolder,mySw,depthArray);

				depthArray.RemoveAt(depthArray.Count-1);

			}	
		}

		/// <summary>
		/// Writes one list entry: the connector images, then a link that opens the task's page in
		/// the frame named items, struck through when the task is checked. As a side effect it also
		/// writes that task's own page.
		/// </summary>
		private static void printNodeHTML(TaskListRow myRow,string itemsFolder,StreamWriter mySw,ArrayList depthArray)
		{
			const string slash = @"/";

			mySw.WriteLine(@"<div id=""lvl"">");
			
			printHTMLLines(mySw,myRow,slash,depthArray);

			if(myRow.Checked)
			{
				mySw.WriteLine(@"<strike>");
			}
			// The link path items/{NodeID}.html matches the file name printNodeHTMLItem writes;
			// the title is HTML-encoded.
			mySw.WriteLine(@"<A HREF=""items" + slash + "{0}.html\" TARGET=\"items\">{1}</A>",myRow.NodeID,WebUtility.HtmlEncode(myRow.Title));

			if(myRow.Checked)
			{
				mySw.WriteLine(@"</strike>");
			}
		
			printNodeHTMLItem(itemsFolder,myRow,slash);
	
			mySw.WriteLine(@"</div>");

		}

		/// <summary>
		/// Builds the connector images from the flag list, right to left. The last flag picks
		/// 01.gif if the node has later siblings, else 02.gif. Each earlier flag down to index 1
		/// prepends 03.gif if that ancestor has later siblings, else 04.gif. Index 0, the root
		/// level, never gets an image, so roots print an empty line. Example: flags [true, true,
		/// false] give 03.gif then 02.gif.
		/// </summary>
		private static void printHTMLLines(StreamWriter mySw,TaskListRow myRow,string slash,ArrayList depthArray)
		{
			string output = "";
			int i=0;
			if(depthArray.Count>0)
			{
				i=depthArray.Count-1;
				if((bool)depthArray[i]==true && i>0)
				{
					output = "<IMG SRC=\"images" + slash + "01.gif\" width=\"16\" height=\"16\" />";
				}else
				if(i>0)
				{
					output = "<IMG SRC=\"images" + slash + "02.gif\" width=\"16\" height=\"16\" />";
				}					
		
				i--;
				while(i>0)
				{		
					if((bool)depthArray[i]==true)
					{
						output = "<IMG SRC=\"images" + slash + "03.gif\" width=\"16\" height=\"16\" />" + output;
					}else
					{
						output = "<IMG SRC=\"images" + slash + "04.gif\" width=\"16\" height=\"16\" />" + output;
					}	
					i--;
				}
			}
			mySw.WriteLine(output);
		}

		/// <summary>
		/// Writes items/&lt;NodeID&gt;.html with the title, description, due date, estimated hours
		/// and work history, wrapped in the shared header and footer.
		/// </summary>
		private static void printNodeHTMLItem(string itemsFolder,TaskListRow myRow,string slash)
		{
			StreamWriter myItemSw = new StreamWriter(itemsFolder + myRow.NodeID.ToString() + ".html");
			writeHTMLHeader(myItemSw);

			myItemSw.WriteLine(@"<DIV id=""title"">");
			myItemSw.WriteLine(@"<B>{0}</B>",WebUtility.HtmlEncode(myRow.Title));
			myItemSw.WriteLine(@"</DIV>");

			myItemSw.WriteLine(@"<DIV id=""lvl"">");
			myItemSw.WriteLine(@"<B>Description</B>: {0}",WebUtility.HtmlEncode(myRow.Description));
			myItemSw.WriteLine(@"</DIV>");

			myItemSw.WriteLine(@"<DIV id=""lvl"">");
			// DateTime.MinValue stands for no due date and prints as not set.
			if(myRow.DueDate!=DateTime.MinValue)
						myItemSw.WriteLine(@"<B>Due By</B>: {0}",myRow.DueDate.ToString());
				else
						myItemSw.WriteLine(@"<B>Due By</B>: not set");
			myItemSw.WriteLine(@"</DIV>");

			myItemSw.WriteLine(@"<DIV id=""lvl"">");
			// Zero or negative hours print as not set.
			if(myRow.EstWorkHours>0)
						myItemSw.WriteLine(@"<B>Estimated Work Hours</B>: {0}",myRow.EstWorkHours);
				else
						myItemSw.WriteLine(@"<B>Estimated Work Hours</B>: not set");
			myItemSw.WriteLine(@"</DIV>");
			
			// History rows are found by matching NodeID in the TaskHistory table of the same
			// DataSet, oldest first.
			TaskHistoryRow[] taskHisRow = (TaskHistoryRow[])myRow.Table.DataSet.Tables[myRow.Table.DataSet.Tables.IndexOf("TaskHistory")].Select("NodeID='" + myRow.NodeID + "'","Time ASC");

			if(taskHisRow.Length>0)
			{
				//Table start
				myItemSw.WriteLine(@"<DIV id=""lvl"">");
				myItemSw.WriteLine(@"<B>Work History</B>:");
				myItemSw.WriteLine(@"</DIV><table border=0 width=""100%"">");

				myItemSw.WriteLine(@"<TR><TH WIDTH=""80"">Time</TH><TH WIDTH=""80"">TYPE</TH><TH>DESCRIPTION</TH></TD></TR>");
				int count=0;
				foreach(TaskHistoryRow nextRow in taskHisRow)
				{
					// Rows alternate styles: counts 0, 2, 4 get tablea and 1, 3 get tableb, both
					// defined in the header's CSS.
					if(count%2==1)
					{
						myItemSw.WriteLine(@"<TR id=""tableb"">");
					}else
					{
						myItemSw.WriteLine(@"<TR id=""tablea"">");
					}

					// The time format puts the date and the 12-hour time on two lines of one cell;
					// the numeric type is turned into text by StatusString.
					myItemSw.WriteLine(@"<TD>{0}</TD><TD>{1}</TD>",nextRow.Time.ToString("MM/dd/yyyy<BR/>hh:mm:ss tt"),Taskulon.Database.Types.StatusString((Taskulon.Database.Types.WorkStatus)nextRow.Type));
					// Encoding runs before the newline replacement, so the inserted <BR /> tags
					// stay markup while anything typed into the description is escaped.
					myItemSw.WriteLine(@"<TD><PRE>{0}</PRE></TD>",WebUtility.HtmlEncode(nextRow.Description).Replace(Environment.NewLine,@"<BR />"));
					myItemSw.WriteLine(@"</TR>");

					count++;
				}
				myItemSw.WriteLine(@"</TABLE>");
			}else
			{
				myItemSw.WriteLine(@"<B>Work History</B>: no history available");
			}		
			writeHTMLFooter(myItemSw);

			myItemSw.Close();
		}

		/// <summary>
		/// Used by list.html and every item page. The CSS ids lvl, title, tablea and tableb defined
		/// here are the ones the writers above use, and writeHTMLFooter must follow to close body
		/// and html.
		/// </summary>
		private static void writeHTMLHeader(StreamWriter mySw)
		{	
			mySw.WriteLine(@"<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">");
			mySw.WriteLine(@"<html xmlns=""http://www.w3.org/1999/xhtml"" xml:lang=""en"" lang=""en"">");

			mySw.WriteLine(@"<head>");
			mySw.WriteLine(@"<title>{0}</title>","Taskulon5000");
			mySw.WriteLine(@"<style type=""text/css"">");
			mySw.WriteLine(@"body {");
			mySw.WriteLine(@"margin : 10px 10px 10px 10px; padding : 0; background-color: #FCFCFC;"); 
			mySw.WriteLine(@"font-family: ""Verdana"", Courier, monospace;font-weight: normal;"); 
			mySw.WriteLine(@"font-size: 12px;line-height: 16px;color: #000;"); 
			mySw.WriteLine(@"}");
			mySw.WriteLine(@"#lvl { margin: 0 0 0 0; padding: 0; white-space: nowrap; }");
			mySw.WriteLine(@"#lvl A { text-decoration: none; color: #000; }");
			mySw.WriteLine(@"#lvl A:hover { text-decoration: underline; color: #F00; }");
			mySw.WriteLine(@"#title { margin: 0 0 0 0; padding: 5;  background-color: #FFF0F0; ");
			mySw.WriteLine(@"width: 100%; font-size: 16px; line-height: 18px;color: #000; }");
			mySw.WriteLine(@"#tablea { margin: 0 0 0 0; padding: 0;  background-color: #FFFFFF; color: #000; }");
			mySw.WriteLine(@"#tableb { margin: 0 0 0 0; padding: 0;  background-color: #F0F0F0; color: #000; }");
			mySw.WriteLine(@"</style>");

			mySw.WriteLine(@"</head>");
			mySw.WriteLine(@"<body>");
		}

		private static void writeHTMLFooter(StreamWriter mySw)
		{
			mySw.WriteLine(@"<BR/><BR/><BR/><BR/>Task List by <A href=""http://taskulon5000.example"">Taskulon5000</A>");
			mySw.WriteLine(@"</body>");
			mySw.WriteLine(@"</html>");
		}
	
		/// <summary>
		/// Saves the four embedded images as 01.gif to 04.gif, the names printHTMLLines refers to.
		/// </summary>
		private static void makeHTMLImages(string imgFolder)
		{
			// GDI+ under Mono takes the path as it is, without MONO_IOMAP's mapping of backslashes.
			imgFolder = imgFolder.Replace('\\', Path.DirectorySeparatorChar);
			Taskulon.PublishHTML.Resources.T.Save(imgFolder + @"01.gif",System.Drawing.Imaging.ImageFormat.Gif);
			Taskulon.PublishHTML.Resources.L.Save(imgFolder + @"02.gif",System.Drawing.Imaging.ImageFormat.Gif);
			Taskulon.PublishHTML.Resources.I.Save(imgFolder + @"03.gif",System.Drawing.Imaging.ImageFormat.Gif);
			Taskulon.PublishHTML.Resources.blank.Save(imgFolder + @"04.gif",System.Drawing.Imaging.ImageFormat.Gif);
		}

		/// <summary>
		/// index.html splits the window into the list frame (25%) and the items frame (75%). The
		/// item links target the items frame by name, and blank.html fills it until a task is
		/// chosen.
		/// </summary>
		private static void writeHTMLFramesPage(string indexFolder)
		{
			StreamWriter mySw = new StreamWriter(indexFolder + "index.html");

			mySw.WriteLine(@"<HTML>");

			mySw.WriteLine(@"<!DOCTYPE html PUBLIC ""-//W3C//DTD XHTML 1.0 Transitional//EN"" ""http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd"">");
			mySw.WriteLine(@"<html xmlns=""http://www.w3.org/1999/xhtml"" xml:lang=""en"" lang=""en"">");

			mySw.WriteLine(@"<head>");
			mySw.WriteLine(@"<title>{0}</title>","Taskulon5000");
			mySw.WriteLine(@"</head>");

			mySw.WriteLine(@"<FRAMESET COLS=""25%,75%"">");
			mySw.WriteLine(@"<FRAME SRC=""list.html"" NAME=""list"">");
			mySw.WriteLine(@"<FRAME SRC=""blank.html"" NAME=""items"">");
			mySw.WriteLine(@"</FRAMESET>");

			mySw.WriteLine(@"</HTML>");
			mySw.Close();

			StreamWriter blankSw = new StreamWriter(indexFolder + "blank.html");
			blankSw.WriteLine(@"choose a task to view.");
			blankSw.Close();
		}

		/// <summary>
		/// Uploads in three passes, each over one local folder without recursion: top-level files
		/// into DirectoryPath, then images, then items. Each pass resets the progress bar to that
		/// folder's file count.
		/// </summary>
		private static void UploadHTMLFile(PublishHTMLPlugin.Prefrences prefrences,string FolderName)
		{
			UploadProgress _uploadProgress = new UploadProgress();

			_uploadProgress.label_statusText.Text = "Uploading index files";

			_uploadProgress.progressBar1.Step = 1;
			_uploadProgress.Show();

			// Refresh forces an immediate repaint, since this method holds the thread until the
			// upload ends.
			_uploadProgress.Refresh();
			
			RalneTor.FTP.FTPClient client = null;

			bool hasError=false;

			// A failed connection or login is reported and skips every transfer, but the window is
			// still closed and QUIT is still attempted.
			try
			{
				client = new RalneTor.FTP.FTPClient(prefrences.Host,prefrences.Port,5000);
				client.Login(prefrences.UserName,prefrences.Password.Password);
				// Binary mode sends the GIF and HTML bytes unchanged.
				client.TransferMode = TransferMode.BINARY;
			}catch(Exception ex)
			{
				MessageBox.Show(ex.ToString(),"Taskulon5000 Error");
				hasError=true;
			}

			if(hasError==false)
			{
				// MKD replies are not checked, so folders that already exist do not stop the
				// upload; only the CWD reply decides.
				client.SendCMD(@"MKD " + prefrences.DirectoryPath);
				client.SendCMD(@"MKD " + prefrences.DirectoryPath + @"/images");
				client.SendCMD(@"MKD " + prefrences.DirectoryPath + @"/items");

				RalneTor.FTP.ServerReply ret = client.SendCMD(@"CWD " + prefrences.DirectoryPath);

				// 250 is the FTP reply for a completed file action. Any other code skips every
				// transfer and shows the server's message.
				if(ret.Code != "250")
				{
					MessageBox.Show("Failure uploading: "+Environment.NewLine+Environment.NewLine+ret.Message,"Taskulon5000");
				}else
				{
					_uploadProgress.progressBar1.Maximum = Directory.GetFiles(FolderName,"*.*",SearchOption.TopDirectoryOnly).Length;
					_uploadProgress.progressBar1.Value = 0;
					// The top folder holds index.html, blank.html and list.html from
					// CreateHTMLFile; STOR sends each under its bare name into the current remote
					// directory.
					foreach(string fileName in Directory.GetFiles(FolderName,"*.*",SearchOption.TopDirectoryOnly))
					{
						client.DataMode = RalneTor.FTP.DataMode.PASV;
						client.SendSTOR(Path.GetFileName(fileName),fileName);
						_uploadProgress.progressBar1.PerformStep();
						_uploadProgress.Refresh();
					}

					// The folders are entered from the one just entered, so a relative DirectoryPath
					// reaches them too.
					ret = client.SendCMD(@"CWD images");
					_uploadProgress.label_statusText.Text = "Uploading Images";

					_uploadProgress.progressBar1.Maximum = Directory.GetFiles(FolderName + @"\images","*.*",SearchOption.TopDirectoryOnly).Length;
					_uploadProgress.progressBar1.Value = 0;
					foreach(string fileName in Directory.GetFiles(FolderName + @"\images","*.*",SearchOption.TopDirectoryOnly))
					{
						// Images use PORT mode, while the other passes use PASV; the mode is set
						// before every file.
						client.DataMode = RalneTor.FTP.DataMode.PORT;
						client.SendSTOR(Path.GetFileName(fileName),FolderName + @"\images\"+Path.GetFileName(fileName));
						_uploadProgress.progressBar1.PerformStep();
						_uploadProgress.Refresh();
					}

					// The path is relative to images and leads to the items folder beside it.
					ret = client.SendCMD(@"CWD ../items");
					_uploadProgress.label_statusText.Text = "Uploading Task HTML Pages";

					_uploadProgress.progressBar1.Maximum = Directory.GetFiles(FolderName + @"\items","*.*",SearchOption.TopDirectoryOnly).GetLength(0);
					_uploadProgress.progressBar1.Value = 0;
					foreach(string fileName in Directory.GetFiles(FolderName + @"\items","*.*",SearchOption.TopDirectoryOnly))
					{
						// While pages are uploading, the status shows the current page's file
						// name.
						_uploadProgress.label_statusText.Text = "Uploading Task HTML Page: "+Environment.NewLine+Environment.NewLine + Path.GetFileName(fileName);
						_uploadProgress.Refresh();

						client.DataMode = RalneTor.FTP.DataMode.PASV;
						client.SendSTOR(Path.GetFileName(fileName),FolderName + @"\items\"+Path.GetFileName(fileName));
						_uploadProgress.progressBar1.PerformStep();
						_uploadProgress.Refresh();
					}
				}
			}
			// The window is closed whether or not the connection or CWD failed.
			_uploadProgress.Close();
			_uploadProgress.Dispose();

			// QUIT failures are swallowed, so an already-dropped connection (or one never made)
			// does not turn a finished upload into an error.
			try
			{
				client.SendQUIT();
			}
			catch{}
		}
		private static void RemoveHTMLFile(string FolderName)
		{
			// The recursive delete removes the items and images folders together with the folder
			// itself.
			Directory.Delete(FolderName,true);
		}
	}
}
