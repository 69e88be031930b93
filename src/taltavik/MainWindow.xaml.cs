/*
 * Runs a connectivity test against a list of web endpoints and shows the results in a WPF window
 * whose XAML binds to the dependency properties declared here. The window seeds a default list on
 * load. It can replace that list from a JSON manifest fetched from the configured ManifestUrl. It
 * then probes every entry at once. Each NetworkCheckItem issues its own async request, sets its
 * pass or fail state and calls StatusReturned on the window. The window counts outstanding
 * requests in reqCount and writes the summary when that count reaches zero. The isBasicRun flag
 * decides whether a finished manifest fetch starts the test by itself (basic run) or waits for
 * Button2 (advanced panel).
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;

namespace taltavik
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Properties
        /// <summary>
        /// Running text log that every step appends to with a leading newline; Button3 writes it to
        /// a file and Button4 shows or hides it.
        /// </summary>
        public static readonly DependencyProperty LogTextProperty = DependencyProperty.Register("LogText", typeof(string), typeof(MainWindow), new PropertyMetadata(string.Empty));
        public string LogText
        {
            get { return (string)GetValue(LogTextProperty); }
            set { SetValue(LogTextProperty, value); }
        }
        /// <summary>
        /// Cleared when a basic run starts and set again when the manifest fetch fails or the last
        /// status arrives, so the run button cannot start overlapping runs.
        /// </summary>
        public static readonly DependencyProperty IsRunButtonEnabledProperty = DependencyProperty.Register("IsRunButtonEnabled", typeof(bool), typeof(MainWindow), new PropertyMetadata(true));
        public bool IsRunButtonEnabled
        {
            get { return (bool)GetValue(IsRunButtonEnabledProperty); }
            set { SetValue(IsRunButtonEnabledProperty, value); }
        }
        /// <summary>
        /// Switched to "Run Again" once the first full test finishes.
        /// </summary>
        public static readonly DependencyProperty RunButtonTextProperty = DependencyProperty.Register("RunButtonText", typeof(string), typeof(MainWindow), new PropertyMetadata("Run Network Test"));
        public string RunButtonText
        {
            get { return (string)GetValue(RunButtonTextProperty); }
            set { SetValue(RunButtonTextProperty, value); }
        }
        /// <summary>
        /// Holds progress text during a run, then the list of failing UrlBase values or "Success!".
        /// </summary>
        public static readonly DependencyProperty BasicStatusTextProperty = DependencyProperty.Register("BasicStatusText", typeof(string), typeof(MainWindow), new PropertyMetadata(string.Empty));
        public string BasicStatusText
        {
            get { return (string)GetValue(BasicStatusTextProperty); }
            set { SetValue(BasicStatusTextProperty, value); }
        }
        /// <summary>
        /// Buttons 1 and 2 (fetch manifest, run test) are disabled together while either operation
        /// is in flight and re-enabled together afterwards.
        /// </summary>
        public static readonly DependencyProperty IsButton1EnabledProperty = DependencyProperty.Register("IsButton1Enabled", typeof(bool), typeof(MainWindow), new PropertyMetadata(true));
        public bool IsButton1Enabled
        {
            get { return (bool)GetValue(IsButton1EnabledProperty); }
            set { SetValue(IsButton1EnabledProperty, value); }
        }
        public static readonly DependencyProperty IsButton2EnabledProperty = DependencyProperty.Register("IsButton2Enabled", typeof(bool), typeof(MainWindow), new PropertyMetadata(true));
        public bool IsButton2Enabled
        {
            get { return (bool)GetValue(IsButton2EnabledProperty); }
            set { SetValue(IsButton2EnabledProperty, value); }
        }
        /// <summary>
        /// Starts false, is turned on when a test run begins and turned off again when the last
        /// result arrives.
        /// </summary>
        public static readonly DependencyProperty IsButton3EnabledProperty = DependencyProperty.Register("IsButton3Enabled", typeof(bool), typeof(MainWindow), new PropertyMetadata(false));
        public bool IsButton3Enabled
        {
            get { return (bool)GetValue(IsButton3EnabledProperty); }
            set { SetValue(IsButton3EnabledProperty, value); }
        }
        public static readonly DependencyProperty IsButton4EnabledProperty = DependencyProperty.Register("IsButton4Enabled", typeof(bool), typeof(MainWindow), new PropertyMetadata(true));
        public bool IsButton4Enabled
        {
            get { return (bool)GetValue(IsButton4EnabledProperty); }
            set { SetValue(IsButton4EnabledProperty, value); }
        }
        /// <summary>
        /// Filled with defaults in Window_Loaded and cleared and rebuilt by ProcessManifest;
        /// Button2_Click and StatusReturned both iterate this same collection.
        /// </summary>
        public static readonly DependencyProperty NetworkCheckItemsProperty = DependencyProperty.Register("NetworkCheckItems", typeof(System.Collections.ObjectModel.ObservableCollection<NetworkCheckItem>), typeof(MainWindow), new PropertyMetadata(new System.Collections.ObjectModel.ObservableCollection<NetworkCheckItem>()));
        public System.Collections.ObjectModel.ObservableCollection<NetworkCheckItem> NetworkCheckItems
        {
            get { return (System.Collections.ObjectModel.ObservableCollection<NetworkCheckItem>)GetValue(NetworkCheckItemsProperty); }
            set { SetValue(NetworkCheckItemsProperty, value); }
        }

        public enum TestStatuses { Idle, Manifest, Testing };
        public static readonly DependencyProperty TestStatusProperty = DependencyProperty.Register("TestStatus", typeof(TestStatuses), typeof(MainWindow), new PropertyMetadata(TestStatuses.Idle));
        public TestStatuses TestStatus
        {
            get { return (TestStatuses)GetValue(TestStatusProperty); }
            set { SetValue(TestStatusProperty, value); }
        }

        /// <summary>
        /// Toggled between Collapsed and Visible by Button4_Click, together with LogButtonText.
        /// </summary>
        public static readonly DependencyProperty LogVisibilityProperty = DependencyProperty.Register("LogVisibility", typeof(Visibility), typeof(MainWindow), new PropertyMetadata(Visibility.Collapsed));
        public Visibility LogVisibility
        {
            get { return (Visibility)GetValue(LogVisibilityProperty); }
            set { SetValue(LogVisibilityProperty, value); }
        }

        public static readonly DependencyProperty LogButtonTextProperty = DependencyProperty.Register("LogButtonText", typeof(string), typeof(MainWindow), new PropertyMetadata("Show Logging"));
        public string LogButtonText
        {
            get { return (string)GetValue(LogButtonTextProperty); }
            set { SetValue(LogButtonTextProperty, value); }
        }

        /// <summary>
        /// Basic and advanced panels are swapped only by AdvancedButton_Click; nothing shown
        /// switches back to the basic panel.
        /// </summary>
        public static readonly DependencyProperty BasicPanelVisibilityProperty = DependencyProperty.Register("BasicPanelVisibility", typeof(Visibility), typeof(MainWindow), new PropertyMetadata(Visibility.Visible));
        public Visibility BasicPanelVisibility
        {
            get { return (Visibility)GetValue(BasicPanelVisibilityProperty); }
            set { SetValue(BasicPanelVisibilityProperty, value); }
        }

        public static readonly DependencyProperty AdvancedPanelVisibilityProperty = DependencyProperty.Register("AdvancedPanelVisibility", typeof(Visibility), typeof(MainWindow), new PropertyMetadata(Visibility.Collapsed));
        public Visibility AdvancedPanelVisibility
        {
            get { return (Visibility)GetValue(AdvancedPanelVisibilityProperty); }
            set { SetValue(AdvancedPanelVisibilityProperty, value); }
        }

        public static readonly DependencyProperty VersionNumberProperty = DependencyProperty.Register("VersionNumber", typeof(string), typeof(MainWindow), new PropertyMetadata(string.Empty));
        public string VersionNumber
        {
            get { return (string)GetValue(VersionNumberProperty); }
            set { SetValue(VersionNumberProperty, value); }
        }

        #endregion

        /// <summary>
        /// When true, ProcessManifest chains straight into Button2_Click after a successful
        /// manifest load. The advanced button sets it false, and so does a direct click on Button2,
        /// whose sender is non-null.
        /// </summary>
        private bool isBasicRun = true;

        public MainWindow()
        {
            // Makes the window its own binding source, so the XAML bindings resolve against the
            // dependency properties above.
            this.DataContext = this;
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // pull version, only major and minor numbers
            System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            VersionNumber = ("v" + fvi.ProductMajorPart + "." + fvi.ProductMinorPart);

            // Default endpoint list, used unless a manifest fetch succeeds and replaces it. Items
            // with no expected-code argument keep ExpectedCode 200; one entry passes 403 instead.
            NetworkCheckItems.Add(new NetworkCheckItem(this, "http://updates.cytavio.example", "/repositories/sources.list", "cytaVio AppMgr v3"));
            NetworkCheckItems.Add(new NetworkCheckItem(this, "https://wyday.com", "/", "cytaVio Core"));
            NetworkCheckItems.Add(new NetworkCheckItem(this, "https://dfcqnfw2fn6g2.cloudfront.net", "/", "cytaVio Core", 403));
            NetworkCheckItems.Add(new NetworkCheckItem(this, "http://cytavio-akamai.aws.snxd.com", "/182f7e26a83096a8ad862cc374990bb0028e0557/metafile.json", "cytaVio Core"));
            NetworkCheckItems.Add(new NetworkCheckItem(this, "http://axis.snxd.com", "/health", "cytaVio Core"));
            NetworkCheckItems.Add(new NetworkCheckItem(this, "https://go.cytavio.example", "/", "cytaVio zCentral"));
            NetworkCheckItems.Add(new NetworkCheckItem(this, "https://Conf.cyber-anatomy.com", "/", "VIVED Learning"));
            NetworkCheckItems.Add(new NetworkCheckItem(this, "https://accounts.cyber-anatomy.com", "/", "VIVED Learning"));
            NetworkCheckItems.Add(new NetworkCheckItem(this, "https://api.cyber-anatomy.com", "/", "VIVED Learning"));
            NetworkCheckItems.Add(new NetworkCheckItem(this, "https://activity.cyber-anatomy.com", "/", "VIVED Learning"));
            NetworkCheckItems.Add(new NetworkCheckItem(this, "https://download.vivedlearning.com", "/test.txt", "VIVED Learning"));
            NetworkCheckItems.Add(new NetworkCheckItem(this, "https://accounts.vivedlearning.com", "/", "VIVED Learning"));
            NetworkCheckItems.Add(new NetworkCheckItem(this, "http://onlineregister.gtafe.com:5168", "/", "GTAFE Auto Expert and Auto Mechanic"));
            NetworkCheckItems.Add(new NetworkCheckItem(this, "https://myvulcan.mimbus.com", "/", "Mimbus Wave NG"));
            NetworkCheckItems.Add(new NetworkCheckItem(this, "https://licman.mimbus.com", "/", "Mimbus Wave NG"));
            NetworkCheckItems.Add(new NetworkCheckItem(this, "https://shield.yummy.net", "/checkpoint2/CheckPointService.svc", "Visible Body Human Anatomy Atlas"));
            NetworkCheckItems.Add(new NetworkCheckItem(this, "https://secure.yummy.net", "/checkpoint2/CheckPointService.svc", "Visible Body Human Anatomy Atlas"));
            NetworkCheckItems.Add(new NetworkCheckItem(this, "https://www.VizitechUSA.com", "/", "Vizitech ECG"));
            NetworkCheckItems.Add(new NetworkCheckItem(this, "https://www.blockscad3d.com", "/", "BlocksCAD 3D"));
            NetworkCheckItems.Add(new NetworkCheckItem(this, "https://courseware.visiblebody.com", "/", "Human Anatomy Courseware"));
            NetworkCheckItems.Add(new NetworkCheckItem(this, "https://myvulcan.mimbus.com", "/", "Vulcan LMS"));
            NetworkCheckItems.Add(new NetworkCheckItem(this, "https://cytavio.certify-ed.com", "/#!?modal=login", "Criminal Justice by Certify Ed"));
            NetworkCheckItems.Add(new NetworkCheckItem(this, "https://wyday.com", "/", "NirTech Industrial Controls"));
            NetworkCheckItems.Add(new NetworkCheckItem(this, "https://vivedlearning.com", "/", "VIVED Learning"));
            NetworkCheckItems.Add(new NetworkCheckItem(this, "http://onlineregister.gtafe.com:5168", "/", "GTA VR Electric Automotive Mechanic, GTA VR Automotive Diagnostics, GTA VR Hybrid Automotive Mechanic"));
        }

        /// <summary>
        /// Basic flow: mark the run as basic, lock the run button, then start the manifest fetch,
        /// which leads to the test through ProcessManifest.
        /// </summary>
        private void RunButton_Click(object sender, RoutedEventArgs e)
        {
            isBasicRun = true;
            IsRunButtonEnabled = false;
            // The sender passed here is not read by Button1_Click; only isBasicRun decides whether
            // the test follows the fetch.
            Button1_Click(this, null);
        }
        private void AdvancedButton_Click(object sender, RoutedEventArgs e)
        {
            // Entering advanced mode means a later manifest fetch stops after loading the list,
            // and the user starts the test with Button2.
            isBasicRun = false;
            BasicPanelVisibility = System.Windows.Visibility.Collapsed;
            AdvancedPanelVisibility = System.Windows.Visibility.Visible;
        }

        private void Button1_Click(object sender, RoutedEventArgs e)
        {
            BasicStatusText = "Getting Updated Manifest...";
            IsButton1Enabled = IsButton2Enabled = false;

            // Fire-and-forget: GetURLContent returns at its first await, and the rest of the flow
            // continues in ProcessManifest.
            GetURLContent(Properties.Settings.Default.ManifestUrl);
        }
        internal void ProcessManifest(string content)
        {
            // Re-enabled before either branch so the user can retry after a failure as well as
            // after a success.
            IsButton1Enabled = IsButton2Enabled = true;

            // Null comes from GetURLStatusAsync after any exception, and an empty body is treated
            // the same. The current item list is left unchanged and no test is started, even in a
            // basic run.
            if( String.IsNullOrEmpty(content) )
            {
                IsRunButtonEnabled = true;
                BasicStatusText = "The following URLs failed:\n" + Properties.Settings.Default.ManifestUrl + "\n";
                return;
            }

            JObject loadedData = JsonConvert.DeserializeObject<JObject>(content);

            LogText += string.Format("\nFetched new manifest:");
            // The old list is cleared only after the JSON has been parsed, so items are replaced
            // only once a body was received and parsed.
            NetworkCheckItems.Clear();
            // Each child of "payload" is cast to JProperty, so payload has to be a JSON object
            // keyed by URL base, not an array.
            foreach (JToken entry in loadedData["payload"])
            {
                JProperty property = (JProperty)entry;
                // A present "code" selects the constructor that sets ExpectedCode; without it the
                // item keeps the default of 200.
                if (loadedData["payload"][property.Name].Value<string>("code") != null )
                {
                    NetworkCheckItems.Add(new NetworkCheckItem(this, 
                        property.Name, 
                        loadedData["payload"][property.Name].Value<string>("path"), 
                        loadedData["payload"][property.Name].Value<string>("app"),
                        loadedData["payload"][property.Name].Value<int>("code")));
                }
                else
                {
                    NetworkCheckItems.Add(new NetworkCheckItem(this,
                        property.Name,
                        loadedData["payload"][property.Name].Value<string>("path"),
                        loadedData["payload"][property.Name].Value<string>("app")));
                }

                // Logs each entry's base URL and its "code" value as read from the manifest.
                LogText += string.Format("\n  {0} ({1})", property.Name, loadedData["payload"][property.Name].Value<int>("code"));
            }

            if (isBasicRun)
            {
                // Null sender keeps isBasicRun true inside Button2_Click, so the basic flow stays
                // marked as basic.
                Button2_Click(null, null);
            }
        }

        /// <summary>
        /// Starts one async probe per item and counts them, so StatusReturned can tell when the
        /// last one is back. With 25 items, reqCount ends the loop at 25.
        /// </summary>
        private void Button2_Click(object sender, RoutedEventArgs e)
        {
            IsButton1Enabled = IsButton2Enabled = false;
            IsButton3Enabled = true;

            // A non-null sender means a direct user click, which marks the run as advanced.
            if (sender != null)
            {
                isBasicRun = false;
            }
            BasicStatusText = "Running Network Test...";

            reqCount = 0;
            foreach (NetworkCheckItem item in NetworkCheckItems)
            {
                // GetStatus returns at its first await, so the loop only starts the requests.
                // Their results arrive later through StatusReturned.
                item.GetStatus();
                reqCount++;
                LogText += string.Format("\nTesting URL {0}...", item.UrlBase + item.UrlPath);
            }
        }
        /// <summary>
        /// Number of probes still awaited; set in Button2_Click and counted down in StatusReturned.
        /// </summary>
        private int reqCount;
        /// <summary>
        /// Called by each NetworkCheckItem after it has set its own Status. Logs the outcome,
        /// counts down reqCount, and builds the summary when the count reaches zero.
        /// </summary>
        internal void StatusReturned(NetworkCheckItem item)
        {
            // A null Exception means a response arrived; StatusCode is its enum name and Code is
            // its numeric value.
            if (item.lastStatusResponse.Exception == null)
            {
                LogText += string.Format("\nStatus returned from {0} with code {1} ({2})", item.UrlBase, item.StatusCode, item.lastStatusResponse.Code);
            }
            else
            {
                // Exception path logs the WebException message and its WebExceptionStatus name as
                // captured in StatusResponse.
                LogText += string.Format("\nStatus returned from {0} with exception \"{1}\" and status {2}", item.UrlBase, item.lastStatusResponse.ExceptionMsg, item.lastStatusResponse.ExceptionStatus);
            }
            
            // The guard keeps the counter from going below zero, so an extra callback cannot leave
            // it negative.
            if (reqCount > 0) { reqCount--; }

            // Final callback: re-enable the controls and summarise the run over the whole list.
            if (reqCount == 0)
            {
                IsRunButtonEnabled = true;
                RunButtonText = "Run Again";
                IsButton1Enabled = IsButton2Enabled = true;
                IsButton3Enabled = false;

                BasicStatusText = string.Empty;
                // Only items marked Fail are listed; an item still at None counts as neither
                // failed nor passed.
                foreach (NetworkCheckItem nci in NetworkCheckItems)
                {
                    if (NetworkCheckItem.PassFail.Fail == nci.Status)
                    {
                        BasicStatusText += nci.UrlBase + "\n";
                    }
                }

                // Example: failures at A and B give "The following URLs failed:\nA\nB\n"; no
                // failures leave the text empty, which becomes "Success!".
                if (string.IsNullOrEmpty(BasicStatusText))
                {
                    BasicStatusText = "Success!";
                }
                else
                {
                    BasicStatusText = "The following URLs failed:\n" + BasicStatusText;
                }
            }
        }

        private void Button3_Click(object sender, RoutedEventArgs e)
        {
            // save the log to a text file the user picks
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = "Text files (*.txt)|*.txt";
            // ShowDialog returns a nullable bool, so the comparison with true also rules out null;
            // cancelling writes nothing. An existing file at the chosen path is overwritten with
            // the current log.
            if (dialog.ShowDialog() == true)
            {
                File.WriteAllText(dialog.FileName, LogText);
            }
        }
        private void Button4_Click(object sender, RoutedEventArgs e)
        {
            // The button text always names the action a click will perform next.
            if (System.Windows.Visibility.Collapsed == LogVisibility)
            {
                LogVisibility = System.Windows.Visibility.Visible;
                LogButtonText = "Hide Logging";
            }
            else
            {
                LogVisibility = System.Windows.Visibility.Collapsed;
                LogButtonText = "Show Logging";
            }

        }

        // get content from new URL
        private string lastContent;
        /// <summary>
        /// Async void so the button handler can fire it without awaiting. After the await, the
        /// continuation runs back on the UI thread through the WPF synchronization context, which
        /// lets ProcessManifest set dependency properties.
        /// </summary>
        private async void GetURLContent(string Uri)
        {
            lastContent = await GetURLStatusAsync(Uri);
            ProcessManifest(lastContent);
        }

        /// <summary>
        /// Downloads the whole response body into memory and decodes it as UTF-8. Any exception is
        /// logged and turned into null, which ProcessManifest treats as a failed fetch.
        /// </summary>
        private async Task<string> GetURLStatusAsync(string Uri)
        {
            var content = new MemoryStream();
            // HttpWebRequest throws WebException for error HTTP statuses as well as network
            // faults, so both land in the first catch.
            var request = (HttpWebRequest)WebRequest.Create(Uri);
            try
            {
                using (var response = await request.GetResponseAsync())
                {
                    using (var responseStream = response.GetResponseStream())
                    {
                        await responseStream.CopyToAsync(content);
                    }
                }
            }
            catch( WebException we )
            {
                LogText += string.Format("\nRequesting {0} resulted in WebException: \"{1}\" with code {2}", Uri, we.Message, we.Status.ToString());
                return null;
            }
            catch (Exception e)
            {
                LogText += string.Format("\nRequesting {0} resulted in Exception: \"{1}\"", Uri, e.Message);
                return null;
            }

            // GetBuffer returns the stream's internal buffer, which can be larger than the data
            // written, so only content.Length bytes are decoded.
            return Encoding.UTF8.GetString(content.GetBuffer(), 0, (int)content.Length);
        }
    }

    /// <summary>
    /// One endpoint to probe, with properties the item list binds to. GetStatus requests UrlFull,
    /// stores the StatusResponse, sets the display fields and Status, and then reports to the
    /// owning window.
    /// </summary>
    public class NetworkCheckItem : DependencyObject
    {
        public enum PassFail { None, Pass, Fail };

        public static readonly DependencyProperty UrlBaseProperty = DependencyProperty.Register("UrlBase", typeof(string), typeof(NetworkCheckItem), new PropertyMetadata(string.Empty));
        public string UrlBase
        {
            get { return (string)GetValue(UrlBaseProperty); }
            set { SetValue(UrlBaseProperty, value); }
        }
        public static readonly DependencyProperty UrlPathProperty = DependencyProperty.Register("UrlPath", typeof(string), typeof(NetworkCheckItem), new PropertyMetadata(string.Empty));
        public string UrlPath
        {
            get { return (string)GetValue(UrlPathProperty); }
            set { SetValue(UrlPathProperty, value); }
        }
        public static readonly DependencyProperty UrlFullProperty = DependencyProperty.Register("UrlFull", typeof(string), typeof(NetworkCheckItem), new PropertyMetadata(string.Empty));
        public string UrlFull
        {
            get { return (string)GetValue(UrlFullProperty); }
            set { SetValue(UrlFullProperty, value); }
        }
        public static readonly DependencyProperty AppNameProperty = DependencyProperty.Register("AppName", typeof(string), typeof(NetworkCheckItem), new PropertyMetadata(string.Empty));
        public string AppName
        {
            get { return (string)GetValue(AppNameProperty); }
            set { SetValue(AppNameProperty, value); }
        }
        /// <summary>
        /// Used only when the request threw. A normal response passes only on 200 OK, whatever this
        /// value is.
        /// </summary>
        public static readonly DependencyProperty ExpectedCodeProperty = DependencyProperty.Register("ExpectedCode", typeof(int), typeof(NetworkCheckItem), new PropertyMetadata(200));
        public int ExpectedCode
        {
            get { return (int)GetValue(ExpectedCodeProperty); }
            set { SetValue(ExpectedCodeProperty, value); }
        }
        /// <summary>
        /// Display text: the HttpStatusCode name when a response arrived, otherwise the
        /// WebExceptionStatus name.
        /// </summary>
        public static readonly DependencyProperty StatusCodeProperty = DependencyProperty.Register("StatusCode", typeof(string), typeof(NetworkCheckItem), new PropertyMetadata(string.Empty));
        public string StatusCode
        {
            get { return (string)GetValue(StatusCodeProperty); }
            set { SetValue(StatusCodeProperty, value); }
        }
        /// <summary>
        /// Numeric code from StatusResponse.Code: the real status code, or the one parsed from the
        /// exception message, or 500.
        /// </summary>
        public static readonly DependencyProperty HttpCodeProperty = DependencyProperty.Register("HttpCode", typeof(int), typeof(NetworkCheckItem), new PropertyMetadata(0));
        public int HttpCode
        {
            get { return (int)GetValue(HttpCodeProperty); }
            set { SetValue(HttpCodeProperty, value); }
        }
        public static readonly DependencyProperty StatusProperty = DependencyProperty.Register("Status", typeof(PassFail), typeof(NetworkCheckItem), new PropertyMetadata(PassFail.None));
        public PassFail Status
        {
            get { return (PassFail)GetValue(StatusProperty); }
            set { SetValue(StatusProperty, value); }
        }

        private MainWindow _parent;
        /// <summary>
        /// Kept after the probe so StatusReturned can read Exception, Code and the messages.
        /// </summary>
        public StatusResponse lastStatusResponse;

        public NetworkCheckItem(MainWindow win, string urlBase, string urlPath, string appName)
        {
            _parent = win;
            UrlBase = urlBase;
            UrlPath = urlPath;
            UrlFull = urlBase + urlPath;
            AppName = appName;
        }
        public NetworkCheckItem(MainWindow win, string urlBase, string urlPath, string appName, int expCode)
        {
            _parent = win;
            UrlBase = urlBase;
            UrlPath = urlPath;
            UrlFull = urlBase + urlPath;
            ExpectedCode = expCode;
            AppName = appName;
        }
        public override string ToString()
        {
            return UrlFull + " " + StatusCode;
        }
        /// <summary>
        /// Async void so Button2_Click can start every item without waiting. The parent callback
        /// runs only after Status is set, so the final summary sees every result.
        /// </summary>
        public async void GetStatus()
        {
            lastStatusResponse = await GetURLStatusAsync();
            StatusCode = (null == lastStatusResponse.Exception) ?
                lastStatusResponse.StatusCode.ToString() : lastStatusResponse.ExceptionStatus.ToString();
            HttpCode = lastStatusResponse.Code;

            if (null == lastStatusResponse.Exception)
            {
                // With no exception, only 200 OK passes; any other status that arrives without an
                // exception is Fail.
                Status = (HttpStatusCode.OK == lastStatusResponse.StatusCode) ? PassFail.Pass : PassFail.Fail;
            }
            else
            {
                // Error statuses arrive as WebException, so an item expecting 403 passes when the
                // message yields 403 through StatusResponse, and fails on any other parsed code.
                Status = (ExpectedCode == lastStatusResponse.Code) ? PassFail.Pass : PassFail.Fail;
            }

            _parent.StatusReturned(this);
        }

        // get status from new URL
        private async Task<StatusResponse> GetURLStatusAsync()
        {
            var request = (HttpWebRequest)WebRequest.Create(UrlFull);
            try
            {
                using (var response = (HttpWebResponse)await request.GetResponseAsync())
                {
                    return new StatusResponse((int)response.StatusCode, response.StatusCode);
                }
            }
            catch (WebException we)
            {
                // Closes the error response, if any, before the exception result is returned.
                we.Response?.Close();
                return new StatusResponse(we, we.Message, we.Status.ToString());
            }
        }
    }
}
