/*
 * Runs a single window that turns a route key from the command line into a file exported for a
 * chosen navigation device. The constructor reads the key, builds the controls and fills the
 * device list. Once the form loads, a background worker asks the server about the route and
 * marshals the route-track flag, preview image, name and any error code back onto the UI thread.
 * The device list is rebuilt by setRouteTrackEnabled, so its contents follow that flag. Clicking
 * export starts another worker that downloads the route in the selected format to a temp file,
 * hands it with the stashed route name to the device's export method, and reports the outcome in
 * message boxes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using FenvaVia.API;
using FenvaVia.ExportMethods.Exceptions;
using FenvaVia.Logging;
using FenvaVia.Navigations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Diagnostics;

namespace FenvaVia
{
	public class ConnectorForm : Form
	{
		/// <summary>
		/// Used in the log header, the window title and as the last segment of the route API path.
		/// </summary>
		private string version = "4.7";
		/// <summary>
		/// Set from the server's routetrack field and by setRouteTrackEnabled, and read when
		/// prefixing the displayed route name.
		/// </summary>
		private bool isRouteTrack = false;
		/// <summary>
		/// Replaced, not edited, each time setRouteTrackEnabled runs; the combo binds to pairs
		/// built from it.
		/// </summary>
		private List<Navigation> navigations = new List<Navigation>();

		// Dynamically populated when the application starts
		public static string routeID = null;
		/// <summary>
		/// Null until the first export click stores the button's label.
		/// </summary>
		private string originalExportButtonText = null;
		/// <summary>
		/// Written on the UI thread once the server returns a name and read by export on a worker
		/// thread; it stays null if the answer carries no name.
		/// </summary>
		private string currentRouteName = null;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label BrandLabel;
		private System.Windows.Forms.ComboBox BrandBox;
		private System.Windows.Forms.Button ExportButton;
		private TransparentBox RouteTextBox;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.PictureBox RouteStaticImage;

		/// <summary>
		/// Order matters: logging starts before the first Log call, and routeID must be read from
		/// the command line before the Load handler starts callAPI, which closes the window when
		/// the key is still null. The combo is filled with the plain-route list so a device can be
		/// chosen before the server answers.
		/// </summary>
		public ConnectorForm()
		{
			ServerLogger.StartLogging();
			ServerLogger.Log("FenvaVia version {0}; windows {1}",
				this.version, Environment.OSVersion.VersionString);
			var userName = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
			ServerLogger.Log("Username: {0}", userName);
            ServerLogger.Log("Form started");
			// A second command-line argument that is not an absolute URI makes new Uri throw, and
			// that exception leaves this constructor.
			this.CheckForProtocolMessage();
			ServerLogger.Log("Starting components");
			this.InitializeComponent();
			this.Text = "MelleVex - v" + this.version;
			this.setRouteTrackEnabled(false);
			BackgroundWorker worker = new BackgroundWorker();
			worker.DoWork += this.callAPI;
			// Started once the window's handle exists, since the worker's Invoke and BeginInvoke need it.
			this.Load += (s, e) => worker.RunWorkerAsync();
        }

		/// <summary>
		/// Hands the selected pair to the worker as its argument, so the worker thread does not
		/// read the combo itself; each click starts a worker of its own.
		/// </summary>
		private void ExportButton_Click(object sender, EventArgs e)
		{
			// Saved once, so the completion handler, which runs back on the UI thread, can restore
			// the label even after a click during a running export.
			this.originalExportButtonText = this.originalExportButtonText ?? this.ExportButton.Text;
			this.ExportButton.Text = strings.export_button_waiting;
			BackgroundWorker worker = new BackgroundWorker();
			worker.RunWorkerCompleted += this.exportWorker_RunWorkerCompleted;
			worker.DoWork += this.startExport;

			// The cast unboxes a pair bound by setRouteTrackEnabled, whose Value is the Navigation
			// to export with.
			KeyValuePair<string, Navigation> item = (KeyValuePair<string, Navigation>)BrandBox.SelectedItem;
			worker.RunWorkerAsync(item);
		}

		/// <summary>
		/// Runs on the worker thread, which is why every message box in export goes through
		/// BeginInvoke.
		/// </summary>
		private void startExport(object sender, DoWorkEventArgs e)
		{
			KeyValuePair<string, Navigation> item = (KeyValuePair<string, Navigation>)e.Argument;

			ServerLogger.Log("Export clicked for key {0} and navigation {1}",
				item.Key, item.Value);

			this.export(item.Value);
		}

		private void exportWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			this.ExportButton.Text = this.originalExportButtonText;
		}

		/// <summary>
		/// Export a route using the specified navigation device.
		/// </summary>
		/// <param name="navigation">Form selection.</param>
		private void export(Navigation navigation)
		{
			string extension = FormatMethods.getExtensionString(navigation.getFormat());
			string downloadFile;

			// Take the item and export it to the right place
			try
			{
				// The placeholders are out of order: {3} is the server base, {0} the route key,
				// {1} the extension and {2} the version suffix placed right after
				// connectorwindows. With key r1 and extension x the path reads
				// download/downloadroute/key/r1/format/x/origin/connectorwindows, followed by the
				// suffix.
				string downloadUrl = string.Format("{3}download/downloadroute/key/{0}/format/{1}/origin/connectorwindows{2}",
							ConnectorForm.routeID, extension, FormatMethods.getVersionString(navigation.getFormat()), Properties.Settings.Default.ServerURL);
				ServerLogger.Log("Route stored at {0}", downloadUrl);

				// Download the route file into a temp directory
				downloadFile = System.IO.Path.GetTempFileName();
				ServerLogger.Log("Downloading to {0}", downloadFile);
				Downloader.DownloadFile(downloadUrl, downloadFile);
			}
			catch (Exception e)
			{
				// A failed download ends the export before any export method runs, and the user
				// sees the generic failure message.
				ServerLogger.Log("Caught download exception {0}", e.ToString());
				ServerLogger.Log("Aborting.");
				this.BeginInvoke((Action)(() => {
					MessageBox.Show(strings.export_failed_message, strings.export_failed_title);
				}));
				return;
			}

			// The finally block below deletes the downloaded file as soon as Export returns, so an
			// export method has to be done with the file before it returns.
			ServerLogger.Log("Starting export with exportMethod {0}", navigation.ExportMethod.ToString());
			// Try to use a specific export method first and then use the default
			try
			{
				// Export the route to the relevant devices
				navigation.ExportMethod.Export(downloadFile, this.currentRouteName);

				// Send a completion message
				ServerLogger.Log("Export completed without errors");
				this.BeginInvoke((Action)(() => {
					MessageBox.Show(strings.export_completed_message, strings.export_completed_title, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}));
			}
			catch (TomTomRiderException e)
			{
				// This catch must stay ahead of the generic one; it shows its own message and does
				// not retry.
				ServerLogger.Log("Caught TomTomRiderException {0}", e.ToString());
				ServerLogger.Log("with message: {0}", e.Message);
				this.BeginInvoke((Action)(() => {
					MessageBox.Show(strings.tomtom_rider_export_failed, strings.export_failed_title);
				}));
			}
			catch (Exception e)
			{
				// Generic exception catcher. 
				ServerLogger.Log("Caught Exception {0}", e.ToString());
				ServerLogger.Log("with message: {0}", e.Message);

				// When the failed navigation's Name equals strings.tomtom, the whole export runs
				// again with a new navigation of the type created on the next line. That call
				// downloads the route anew in its own format, deletes its own temp file and shows
				// its own outcome instead of the generic failure message.
				if (navigation.Name.Equals(strings.tomtom))
				{
					// Try a TomTom Rider export 
					ServerLogger.Log("Retrying a TomTomRider export because this is a TomTom");
					this.export(new TomTomRiderITN());
				}
				else
				{
					this.BeginInvoke((Action)(() => {
						MessageBox.Show(strings.export_failed_message, strings.export_failed_title);
					}));
				}
				// Export failed
				ServerLogger.Log("Export failed");
			}
			finally
			{
				// Runs on every path that reached the second try, including after a retry.
				File.Delete(downloadFile);
			}
		}

		/// <summary>
		/// Runs on the worker started by the Load event. Invoke blocks until the UI thread has run
		/// the delegate, so the device list and image are updated before the later BeginInvoke
		/// calls queue the name and error handling. Every failure path shows a message and closes
		/// the window.
		/// </summary>
		private void callAPI(object sender, DoWorkEventArgs e)
		{
			// If there is no route ID given then give a generic welcome message
			if (ConnectorForm.routeID == null)
			{
				// Show a message that explains the situation
				ServerLogger.Log("No routeID specified");
				// Without a route key there is nothing to fetch, so the instructions are shown and
				// the window closes once they are dismissed.
				this.BeginInvoke((Action)(() => {
					MessageBox.Show(strings.instructions, "MelleVex", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					this.Close();
				}));
				return;
			}

			using (WebClient webClient = new WebClient())
			{
				try
				{
					// With key r1 and version 4.7 this requests the server base followed by
					// connectorapi/route/route/r1/windows/4.7.
					string url = string.Format("{2}connectorapi/route/route/{0}/windows/{1}", ConnectorForm.routeID, this.version, Properties.Settings.Default.ServerURL);

					ServerLogger.Log("Calling URL {0}", url);
					string result = webClient.DownloadString(url);
					
					ServerLogger.Log("Server result {0}", result);

					// A body that is not a JSON object fails here and falls to the last catch,
					// which closes the window.
					JObject jsonResult = JObject.Parse(result);

					// Parse out whether this is a route track
					if (jsonResult["routetrack"] != null)
					{
						// A missing routetrack counts as false; either way the device list is
						// rebuilt through setRouteTrackEnabled on the UI thread.
						this.isRouteTrack = Convert.ToBoolean(jsonResult["routetrack"]);
						this.Invoke((Action)(() => {
							this.setRouteTrackEnabled(this.isRouteTrack);
						}));
					}
					else
					{
						this.isRouteTrack = false;
						this.Invoke((Action)(() => {
							this.setRouteTrackEnabled(this.isRouteTrack);
						}));
					}

					// Parse out the static image URL for the icon
					if (jsonResult["staticimage"] != null)
					{
						// The captured JObject is read on the UI thread; setting ImageLocation
						// makes the PictureBox load the image from that location.
						this.Invoke((Action)(() => {
							this.RouteStaticImage.ImageLocation = (string)jsonResult["staticimage"];
							this.RouteStaticImage.Visible = true;
						}));
					}
					else
					{
						this.Invoke((Action)(() => {
							this.RouteStaticImage.Visible = false;
						}));
					}

					if (jsonResult["name"] != null)
					{
						// The raw name is kept for export while the display gets a prefix: for
						// name Coast on a plain route, the box shows Route: and Coast on two
						// lines.
						string name = (string)jsonResult["name"];
						string displayName = name;

						if (this.isRouteTrack)
						{
							displayName =  "Route-track:\n" + displayName;
						} else
						{
							displayName = "Route:\n" + displayName;

						}
						ServerLogger.Log("Got routeName {0}", name);
						// BeginInvoke only queues this update, so export sees the name once the UI
						// thread has processed it.
						this.BeginInvoke((Action)(() => {
							this.RouteTextBox.Text = displayName;

							// Stash the current route name for exporting
							this.currentRouteName = name;

							this.RouteTextBox.Refresh();
							this.Refresh();
						}));
					}

					// Error codes are compared as strings; codes other than 20 and 10 are only
					// logged and the window stays open.
					if (jsonResult["errorcode"] != null)
					{
						string errorCode = (string)jsonResult["errorcode"];
						ServerLogger.Log("Got errorCode {0}", errorCode);

						if (errorCode.Equals("20"))
						{
							this.BeginInvoke((Action)(() => {
								// For code 20 the window closes whatever the answer; Yes first
								// opens the downloadURL value with Process.Start.
								if (MessageBox.Show(strings.update_available_message, strings.update_available_title,
								MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
								{
									System.Diagnostics.Process.Start((string)jsonResult["downloadURL"]);
								}
								Close();
							}));
						}
						else if (errorCode.Equals("10"))
						{
							this.BeginInvoke((Action)(() => {
								MessageBox.Show(strings.membership_required_message, strings.membership_required_title,
						 		   MessageBoxButtons.OK, MessageBoxIcon.Error);
								Close();
							}));
						}
					}
				}
				catch (WebException ex)
				{
					ServerLogger.Log("Caught WebException {0}", ex.Message);
					// Only a protocol error carries an HTTP response. A 404 shows the
					// unknown-route message, while any other status, a missing response or a
					// non-protocol failure shows the connection-failure message, and each branch
					// closes the window.
					if (ex.Status == WebExceptionStatus.ProtocolError)
					{
						HttpWebResponse response = ex.Response as HttpWebResponse;

						if (response != null)
						{
							int statusCode = (int)response.StatusCode;
							ServerLogger.Log("HTTP Status Code: {0}", statusCode);
							if (response.StatusCode == HttpStatusCode.NotFound)
							{
								this.BeginInvoke((Action)(() => {
									MessageBox.Show(strings.unknown_route_message, strings.no_route_title, MessageBoxButtons.OK, MessageBoxIcon.Error);
									Close();
								}));
							}
							else if (response.StatusCode == HttpStatusCode.BadRequest)
							{
								this.BeginInvoke((Action)(() => {
									MessageBox.Show(strings.connection_failure, "MelleVex", MessageBoxButtons.OK, MessageBoxIcon.Error);
									Close();
								}));
							}
							else
							{
								this.BeginInvoke((Action)(() => {
									MessageBox.Show(strings.connection_failure, "MelleVex", MessageBoxButtons.OK, MessageBoxIcon.Error);
									Close();
								}));
							}
						}
						else
						{
							this.BeginInvoke((Action)(() => {
								MessageBox.Show(strings.connection_failure, "MelleVex", MessageBoxButtons.OK, MessageBoxIcon.Error);
								Close();
							}));
						}
					}
					else
					{
						this.BeginInvoke((Action)(() => {
							MessageBox.Show(strings.connection_failure, "MelleVex", MessageBoxButtons.OK, MessageBoxIcon.Error);
							Close();
						}));
					}
				}
				catch (Exception ex)
				{
					// An answer that is not the route's JSON ends the session like a failed connection.
					ServerLogger.Log("Caught Exception {0}", ex.ToString());
					this.BeginInvoke((Action)(() => {
						MessageBox.Show(strings.connection_failure, "MelleVex", MessageBoxButtons.OK, MessageBoxIcon.Error);
						Close();
					}));
				}
			}
		}

		/// <summary>
		/// Check to see if this application requirement was called via a protocol argument.
		/// </summary>
		private void CheckForProtocolMessage()
		{
			// GetCommandLineArgs puts the program path at index 0, so index 1 is the first real
			// argument.
			string[] args = Environment.GetCommandLineArgs();

			if (args.Length > 1)
			{
				Uri uri = new Uri(args[1]);
				ConnectorForm.routeID = uri.Host;

				ServerLogger.Log("Got protocol argument: {0} => {1}", args[1],
					ConnectorForm.routeID);
			}
			else
			{
				ServerLogger.Log("No protocol argument found.");
			}
		}

		/// <summary>
		/// Event handler to build a wider box than the combo.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">Arguments.</param>
		private void BrandBox_DropDown(object sender, EventArgs e)
		{
			ComboBox senderComboBox = (ComboBox)sender;
			// The width only grows, to the widest measured key plus the scrollbar width when more
			// items exist than MaxDropDownItems shows. With DropDownWidth 100, items measuring 80,
			// 120 and 95 and no scrollbar, it becomes 120.
			int width = senderComboBox.DropDownWidth;

			System.Drawing.Graphics g = senderComboBox.CreateGraphics();
			System.Drawing.Font font = senderComboBox.Font;
			int vertScrollBarWidth =
				(senderComboBox.Items.Count > senderComboBox.MaxDropDownItems)
				? SystemInformation.VerticalScrollBarWidth : 0;

			int newWidth;
			// Items must be the KeyValuePair entries bound by setRouteTrackEnabled; any other item
			// type makes this foreach cast throw.
			foreach (KeyValuePair<string, Navigation> s in senderComboBox.Items)
			{
				// Calculate the width of the item
				string item = s.Key;
				newWidth = (int)g.MeasureString(item, font).Width
					+ vertScrollBarWidth;
				if (width < newWidth)
				{
					width = newWidth;
				}
			}

			g.Dispose();

			// Set the width to the maximum item found
			senderComboBox.DropDownWidth = width;
		}

		private void BrandBox_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Rebuilds the combo from scratch: route tracks get five devices, plain routes eight. Each
		/// entry pairs a label of the form Name (display format) with its Navigation, so the combo
		/// shows Key and yields Value. New Navigation instances are created on every call.
		/// </summary>
		private void setRouteTrackEnabled(bool enabled)
		{
			this.isRouteTrack = enabled;

			// Toggle what export options available depending on whether this is a route track or a route
			if (this.isRouteTrack)
			{
				this.navigations = new List<Navigation>
				{
					new TomTomRider(),
					new Garmin(),
					new GarminNew(),
					new GarminBeta(),
					new BMWMotor()
				};
			}
			else
			{
				this.navigations = new List<Navigation>
				{
					new OldTomTom(),
					new TomTomRider(),
					new Garmin(),
					new GarminNew(),
					new GarminBeta(),
					new Interphone(),
					new BMWAuto(),
					new BMWMotor()
				};
			}

			// Build a binding so that the Key for the pair is shown to the public while the value is
			// saved locally
			BindingList<KeyValuePair<String, Navigation>> bindingList = new BindingList<KeyValuePair<string, Navigation>>();
			foreach (var pair in this.navigations.Select(p => new KeyValuePair<string, Navigation>(string.Format("{0} ({1})", p.Name, FormatMethods.getDisplayString(p.getFormat())), p)))
			{
				bindingList.Add(pair);
			}
			BindingSource source = new BindingSource()
			{
				DataSource = bindingList
			};

			// Fully reset the combobox to ensure that it refreshes
			this.BrandBox.DataSource = null;
			this.BrandBox.DataSource = source;
			this.BrandBox.DisplayMember = "Key";
			this.BrandBox.ValueMember = "Value";
			this.BrandBox.DropDownStyle = ComboBoxStyle.DropDownList;
			// Mono sizes the drop-down before it raises DropDown, so the width is also set here.
			this.BrandBox_DropDown(this.BrandBox, EventArgs.Empty);

			// Refresh the page
			this.Refresh();
		}

		/// <summary>
		/// Every closing path, including those started from callAPI, ends logging here after the
		/// final Log call.
		/// </summary>
		private void ConnectorForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			ServerLogger.Log("Closing form; dumping log");
			ServerLogger.EndLogging();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Positions, text and images come from the form's resources. The Click, DropDown,
		/// SelectedIndexChanged and FormClosing handlers are wired here.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectorForm));
			this.BrandLabel = new System.Windows.Forms.Label();
			this.BrandBox = new System.Windows.Forms.ComboBox();
			this.ExportButton = new System.Windows.Forms.Button();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.RouteTextBox = new TransparentBox();
			this.RouteStaticImage = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.RouteStaticImage)).BeginInit();
			this.SuspendLayout();
			// 
			// BrandLabel
			// 
			resources.ApplyResources(this.BrandLabel, "BrandLabel");
			this.BrandLabel.Name = "BrandLabel";
			// 
			// BrandBox
			// 
			this.BrandBox.FormattingEnabled = true;
			resources.ApplyResources(this.BrandBox, "BrandBox");
			this.BrandBox.Name = "BrandBox";
			this.BrandBox.DropDown += new System.EventHandler(this.BrandBox_DropDown);
			this.BrandBox.SelectedIndexChanged += new System.EventHandler(this.BrandBox_SelectedIndexChanged);
			// 
			// ExportButton
			// 
			resources.ApplyResources(this.ExportButton, "ExportButton");
			this.ExportButton.Name = "ExportButton";
			this.ExportButton.UseVisualStyleBackColor = true;
			this.ExportButton.Click += new System.EventHandler(this.ExportButton_Click);
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// pictureBox2
			// 
			resources.ApplyResources(this.pictureBox2, "pictureBox2");
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.TabStop = false;
			// 
			// RouteTextBox
			// 
			this.RouteTextBox.BackColor = System.Drawing.SystemColors.Window;
			this.RouteTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.RouteTextBox.Cursor = System.Windows.Forms.Cursors.Arrow;
			resources.ApplyResources(this.RouteTextBox, "RouteTextBox");
			this.RouteTextBox.ForeColor = System.Drawing.Color.White;
			this.RouteTextBox.HideSelection = false;
			this.RouteTextBox.Name = "RouteTextBox";
			this.RouteTextBox.ReadOnly = true;
			// 
			// RouteStaticImage
			// 
			this.RouteStaticImage.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.RouteStaticImage, "RouteStaticImage");
			this.RouteStaticImage.Name = "RouteStaticImage";
			this.RouteStaticImage.TabStop = false;
			// 
			// ConnectorForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.RouteStaticImage);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.RouteTextBox);
			this.Controls.Add(this.ExportButton);
			this.Controls.Add(this.BrandBox);
			this.Controls.Add(this.BrandLabel);
			this.Controls.Add(this.pictureBox2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.Name = "ConnectorForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ConnectorForm_FormClosing);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.RouteStaticImage)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
