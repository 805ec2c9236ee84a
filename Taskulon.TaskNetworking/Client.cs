/*
 * Polls a task server over FTP on a background loop and imports the tasks it hands out.
 * ClientThread waits on an auto-reset event and then calls RunClient, which returns the delay
 * before the next wait. PulseClient sets the event to end a wait early. RunClient logs in and,
 * when a download is due, calls DownloadTasks; otherwise it sends CTKS and raises ShowNotify with
 * the count of waiting tasks. DownloadTasks turns the received XML into TaskList rows, then sends
 * back, with STKS, the IDs it added, reusing the same temp file that RunClient deletes after QUIT.
 */
using System;
using System.IO;
using System.Xml;
using System.Data;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using RalneTor.FTP;
using Taskulon.Database;
using Taskulon.PluginInterface;
using TaskNetworkingPlugin.Properties;

namespace Taskulon.TaskNetworking
{
	public class Client
	{
		private ITaskulon _taskulon;
		private Plugin _plugin;
		private TaskNetworkingPlugin.Prefrences _prefrences;

		/// <summary>
		/// Defaults to false and is not set by the constructor, so it must be set true before
		/// ClientThread starts, or the loop exits at once; ClientThread also clears it itself when
		/// Enable is off.
		/// </summary>
		public volatile bool KEEP_RUNNING;
		private System.Threading.AutoResetEvent autoEvent;

		public Client(ITaskulon taskulon, TaskNetworkingPlugin.Prefrences prefrences, Plugin parent)
		{
			_taskulon = taskulon;
			_prefrences = prefrences;
			_plugin = parent;
			autoEvent = new System.Threading.AutoResetEvent(false);
		}

		public void PulseClient()
		{
			autoEvent.Set();
		}

		public void ClientThread()
		{
			// Milliseconds: the first wait of 5 starts a run almost at once, after that
			// RunClient's result is used, 300000 (five minutes) normally or 1200000 (20 minutes)
			// after a failed login.
			int waitTime = 5;
			while (this.KEEP_RUNNING)
			{
				// Returns early when PulseClient sets the event; the event resets itself, so one
				// pulse ends one wait.
				autoEvent.WaitOne(waitTime, false);
				// Re-checking KEEP_RUNNING after waking lets a stop made during the wait end the
				// loop without another server session.
				if (_prefrences.Enable && this.KEEP_RUNNING)
					waitTime = RunClient();
				else
					this.KEEP_RUNNING = false;
			}
		}

		private int RunClient()
		{
			bool downNow = false;
			// Read before AutoDownloadNext is cleared, so only a one-off request leads to the "No
			// tasks" message; AutoDownload alone downloads silently.
			bool doDownloadTasks = _prefrences.AutoDownloadNext;
			if (_prefrences.AutoDownload || _prefrences.AutoDownloadNext)
			{
				// Clearing the one-off flag means the next run, unless AutoDownload is set, only
				// checks for tasks.
				_prefrences.AutoDownloadNext = false;
				downNow = true;
			}
			string Tempspot = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache); 
			// Mono names no internet cache folder.
			if (Tempspot == "") Tempspot = Path.GetTempPath();
			// Built with a backslash separator; the same path is passed to DownloadTasks and
			// deleted at the end of the run.
			string TempName = string.Format("{0}\\taskulon_tempClient.xml", Tempspot);
		
            if (!Directory.Exists(Tempspot))
            {
                Directory.CreateDirectory(Tempspot);
            }


            //Make our connection
			int waitTime = 5 * 60 * 1000;
			FTPClient myClient = null;
			try
			{
				myClient = new FTPClient(_prefrences.Host, _prefrences.Port, 5000);
				myClient.Login(_prefrences.UserName, _prefrences.Password.Password);
				myClient.TransferMode = TransferMode.BINARY;
				myClient.DataMode = RalneTor.FTP.DataMode.PASV;
			}
			catch(Exception exp)
			{
				// A client that connected but could not log in is quit; a failed connection left
				// none. The longer delay is returned instead.
				if (myClient != null)
					try { myClient.SendQUIT(); } catch(Exception) {}
				MessageBox.Show(exp.Message + System.Environment.NewLine + System.Environment.NewLine + "Waiting 20 minutes before re-attempts are made...", "Taskulon5000 ServerClient Plugin");
				// 20 * 60 * 1000 = 1200000 ms; this path returns before QUIT and before the temp
				// file is deleted.
				return (20*60*1000);
			}
			//End making our connection

			waitTime = 5 * 60 * 1000;
			int resultTask = 0;

			//Start downloading tasks if "Download Now"
			//or
			//Changed Task if "Auto Download"
			try
			{
				if (downNow)
				{
                    // The file is created or emptied so the download writes into an empty file.
                    if (!File.Exists(TempName))
					{
                        File.Create(TempName).Close();
					} 
					else
					{
                        File.Open(TempName, FileMode.Truncate).Close();
					}

					resultTask = DownloadTasks(TempName, Tempspot, myClient);

					// For example, a result of 3 shows "3 tasks recieved."; a result of 0 shows
					// nothing.
					if (resultTask > 0)
					{
						ShowNotifyEventArgs p = new ShowNotifyEventArgs("Task Networking",
							new Rectangle(100, 4, 120, 20), resultTask == 1 ? 
							"1 task recieved." : string.Format("{0} tasks recieved.", resultTask),
							new Rectangle(78, 26, 166, 48), 50, 5000, 50,
							false, Resources.PopupNotification,
							Resources.PopupNotification.GetPixel(0,0));
						this.OnShowNotify(p);
					}
				}
				else
				{ //Simply check to see if new tasks are outstanding
					try
					{
						// Only a 250 reply with a count above zero notifies; a non-numeric message
						// throws in int.Parse and the inner catch drops it silently.
						ServerReply reply = myClient.SendCMD("CTKS");
						if (reply.Code.Equals("250") && 
							int.Parse(reply.Message) > 0)
						{
							int tempresults = int.Parse(reply.Message);
							ShowNotifyEventArgs p = new ShowNotifyEventArgs("Task Networking",
								new Rectangle(100, 4, 120, 20), tempresults == 1 ? 
								"1 available task." : string.Format("{0} available tasks.", tempresults),
								new Rectangle(78, 26, 166, 48), 50, 5000, 50,
								false, Resources.PopupNotification,
								Resources.PopupNotification.GetPixel(0,0));
							this.OnShowNotify(p);
						}
					}
					catch(Exception){}
				}
			}
			catch(Exception)
			{
			}
			//End downloading task if "Download Now"

			//Retrieve done message if no tasks 
			if (resultTask == 0)
			{
				// resultTask is also 0 when no download ran, but then doDownloadTasks is false, so
				// no message appears.
				if (doDownloadTasks)
				{
					MessageBox.Show("No tasks were recieved.", "Taskulon5000 Task Networking");
				}
			}
			//End done 'no task' message


			
			myClient.SendQUIT();
			if (File.Exists(TempName))
			{
				File.Delete(TempName);
			}

			return waitTime;
		}

		public event ShowNotifyEventHandler ShowNotify;
		private void OnShowNotify(ShowNotifyEventArgs e)
		{
			if (ShowNotify != null)
				ShowNotify(this, e);
		}

		private int DownloadTasks(string tempName, string tempFolder, FTPClient myClient)
		{
			ArrayList downloadedIDs = new ArrayList();
			int returnCount = 0;
			bool didTasks = false;

			try
			{
				// A CommandException leaves didTasks false, so nothing is parsed, nothing is sent
				// back and 0 is returned; other exceptions reach the outer catch in RunClient.
				myClient.SendRECV("GTKS", tempName);
				didTasks = true;
			}
			catch(CommandException)
			{}

			if (didTasks)
			{
				// I'm sure there's a better way to do this...
				XmlTextReader sReader = new XmlTextReader(tempName);
				// With no resolver, the reader fetches no external resources such as a DTD.
				sReader.XmlResolver = null;
				// A file that breaks off partway keeps the tasks read before the break: the reader
				// is closed and they are reported back below.
				try
				{
					sReader.MoveToContent();
					string u_sUSER = "";
					string u_sid = "nodeID"; //For some reason, "id" wont work
					DateTime u_dDate = DateTime.Now;
					string u_sTitle = "";
					string u_sDesc = "";
					DateTime u_dDueBy = System.DateTime.Now;
					byte u_bEstHours = 0;
					byte u_bPriority = 0;
					bool u_bComplete = false;

					// Fields are matched by element name alone, and ReadString consumes each
					// element's text. A missing or unparsable field keeps its default: ID
					// "nodeID", dates set to now, numbers 0, Complete false.
					while (sReader.Read())
					{
						// Resetting at each Task start keeps one task's values from carrying into
						// the next.
						if (sReader.Name == "Task" && sReader.NodeType == XmlNodeType.Element)
						{
							//Start a new task
							u_sUSER = "";
							u_sid = "nodeID"; //For some reason, "id" wont work
							u_dDate = DateTime.Now;
							u_sTitle = "";
							u_sDesc = "";
							u_dDueBy = System.DateTime.Now;
							u_bEstHours = 0;
							u_bPriority = 0;
							u_bComplete = false;
						}
						else if (sReader.Name == "USER")
						{
							u_sUSER = sReader.ReadString();
						}
						else if (sReader.Name == "ID")
						{
							u_sid = sReader.ReadString();
						}
						else if (sReader.Name == "DATE")
						{
							try
							{
								u_dDate = DateTime.Parse(sReader.ReadString());
							}
							catch(Exception){}
						}
						else if (sReader.Name == "TITLE")
						{
							u_sTitle = sReader.ReadString();
						}
						else if (sReader.Name == "DESC")
						{
							u_sDesc = sReader.ReadString();
						}
						else if (sReader.Name == "DUEBY")
						{
							try
							{
								u_dDueBy = DateTime.Parse(sReader.ReadString());
							}
							catch(Exception){}
						}
						else if (sReader.Name == "ESTHOURS")
						{
							try
							{
								// byte.Parse accepts 0 to 255; "300" overflows, is caught, and
								// leaves 0.
								u_bEstHours = byte.Parse(sReader.ReadString());
							}
							catch(Exception){}
						}
						else if (sReader.Name == "PRIORITY")
						{
							try
							{
								u_bPriority = byte.Parse(sReader.ReadString());
							}
							catch(Exception){}
						}
						else if (sReader.Name == "COMPLETE")
						{
							try
							{
								u_bComplete = bool.Parse(sReader.ReadString());
							}
							catch(Exception){}
						}
	                    else if (sReader.Name == "Task" && sReader.NodeType == XmlNodeType.EndElement)
						{
							/***Add a task***/

							Tasks.PriorityRow connectedColor = null;
							// Incoming priority 1 maps to the first Priority row and 2 to the last.
							// Any other value uses the row marked Default. If no row is marked
							// Default, connectedColor stays null.
							if (u_bPriority==1)
	                        {
	                            //highest priority
								connectedColor = (Tasks.PriorityRow)_taskulon.TasksDB.Priority.Rows[0];
	                        }
							else if (u_bPriority == 2)
	                        {
	                            //lowest priority
								connectedColor = (Tasks.PriorityRow)_taskulon.TasksDB.Priority.Rows[_taskulon.TasksDB.Priority.Rows.Count - 1];
	                        }
							else
							{   // acceptable priority used as default priority
								foreach (Tasks.PriorityRow row in _taskulon.TasksDB.Priority.Select("Default=True"))
								{//Only one result anyway
									connectedColor = row;
									break;
								}
							}

							//Add the tasklist item
							bool success = false;
							try
							{
								// The order value is the count of top-level rows, so with 4 root
								// tasks the new one gets 4 and goes last. The description gets
								// marker lines and the sender's name appended.
								_taskulon.TasksDB.TaskList.AddTaskListRow(u_sid,
									_taskulon.TasksDB.TaskList.Select("ParentNodeID is null").Length,
									u_dDate,
									u_sTitle,
									u_sDesc + Environment.NewLine + "[DOWNLOADED DETAILS]" + Environment.NewLine + "[FROM]" + u_sUSER,
									connectedColor,
									u_dDueBy,
									u_bComplete,
									false,
									false,
									(int)Types.WorkStatus.STOPPED,
									u_bEstHours,
									true);
								success = true;	
							}
							catch(Exception)
							{
							}

							//Add successful items to string
							if (success)
							{
								returnCount++;
								// Only added IDs are sent back, so a skipped task is not reported
								// as downloaded.
								downloadedIDs.Add(u_sid);
							}
							/***End add a task***/
						}
					}
				}
				catch(XmlException)
				{}

				// Cleanup
				try
				{
					// The reader holds the file open, so it is closed before the delete.
					sReader.Close();
                    File.Delete(tempName);
				}
				catch(Exception)
				{}

                if (!File.Exists(tempName))
				{
                    File.Create(tempName).Close();
				} 
				else
				{
                    File.Open(tempName, FileMode.Truncate).Close();
				}

				// The reply file is ASCII and shaped as
				// <Tasks><Task><ID>x</ID><DOWNLOADED>True</DOWNLOADED></Task>...</Tasks>; with no
				// IDs, an empty Tasks element is still sent.
				XmlTextWriter xmlOut = new XmlTextWriter(tempName, System.Text.Encoding.ASCII);
				xmlOut.Formatting = Formatting.Indented;
				xmlOut.WriteStartDocument(true);
				xmlOut.WriteStartElement("Tasks");
				foreach (string id in downloadedIDs)
				{
					xmlOut.WriteStartElement("Task");
					xmlOut.WriteElementString("ID", id);
					xmlOut.WriteElementString("DOWNLOADED", "True");
					xmlOut.WriteEndElement();
				}
				xmlOut.WriteEndElement();
				xmlOut.Close();

				try
				{
					// A failed upload is ignored, and the count of added tasks is still returned.
					myClient.SendSTOR("STKS", tempName);
				}
				catch(Exception){}
			}

			return returnCount;
		}
	}

}
