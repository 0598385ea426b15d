/*
 * Decides whether to ask the user for a product rating, shows the rating dialog and stores the
 * answer under the current user's registry key. AskToRate first asks a web service whether a
 * rating link may be offered, then fetches the link for this edition and channel and adds it to
 * the shared RateUrls cache. RateOnAmazon later looks the link up there and opens it in the
 * browser. The answer is written to AskRateResult when the dialog closes, and that stored value
 * decides whether the dialog may appear again and whether the share dialog follows. Both web calls
 * block the calling thread until their responses arrive.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Web;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Net.Http;

namespace Braveren.RenroTia.ElromexTools
{
	/// <summary>
	/// Interaction logic for RateAmazonWindow.xaml
	/// </summary>
	public partial class RateAmazonWindow : Braveren.AppFramework.WPF.BraverenWindow, System.ComponentModel.INotifyPropertyChanged
	{
		/// <summary>
		/// enum of dialog box control button
		/// </summary>
		public enum AskResult : int
		{
			/// <summary>
			/// Order matters because OnClosed and GetCanRate compare values with &lt; and &gt;=.
			/// None and Later (0 and 1) still allow a later prompt, while No (2) and every rating
			/// from Extremely (3) to NotAtAll (7) stop it.
			/// </summary>
			None,
			Later,
			No,
			Extremely,
			Very,
			Probably,
			NotVery,
			NotAtAll,
		}

		public AskResult _result;

		/// <summary>
		/// Key holding AskRateResult and the AmazonServer setting; the share window builds the same
		/// path for its own values.
		/// </summary>
		static readonly string Amazon_Pinnacle_Key = "HKEY_CURRENT_USER\\Software\\" + JalreVia.JalreViaRegPath + "\\Amazon_Pinnacle_25";
		/// <summary>
		/// Parent key, read only for the Channel value.
		/// </summary>
		static readonly string Amazon_PackageType_Key = "HKEY_CURRENT_USER\\Software\\" + JalreVia.JalreViaRegPath;

		/// <summary>
		/// Static, so it is shared by every caller. AskToRate adds the fetched link here, and
		/// RateOnAmazon looks it up by the same app name, SKU and channel.
		/// </summary>
		static RateUrls _urls = new RateUrls();

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// The current ask result.
		/// </summary>
		public AskResult CurrentAskResult
		{
			// Raises the change notification only when the value differs. This lets bindings on
			// the window follow the selected rating, since the window is its own DataContext.
			set
			{
				if (value != this._result)
				{
					this._result = value;
					this.OnPropertyChanged("CurrentAskResult");
				}
			}
			get
			{
				return this._result;
			}
		}

		/// <summary>
		/// Initializes a new instance of the RateAmazonWindow class.
		/// </summary>
		public RateAmazonWindow()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Closed event, record the result for this rate dialog
		/// </summary>
		/// <param name="e">event args</param>
		protected override void OnClosed(EventArgs e)
		{
			// Ticking the do-not-show box turns a non-answer (None or Later) into No, so the
			// dialog is not offered again; a given rating is kept as is.
			if (NotDisplayButton.IsChecked == true && _result < AskResult.Extremely)
			{
				_result = AskResult.No;
			}

			switch (_result)
			{
				case AskResult.No:
					UEIPCS.UEIPAdapter.Trace("RateAmazon", "Click No Thanks");
					break;
				case AskResult.Extremely:
				case AskResult.Very:
				case AskResult.Probably:
				case AskResult.NotVery:
				case AskResult.NotAtAll:
					UEIPCS.UEIPAdapter.Trace("RateAmazon", "Click Rate On Amazon");
					break;
				// Later and a plain close reset the counters through RateManager. SetCanRate then
				// stores 1 or 0, which leaves GetCanRate returning true for a later prompt.
				case AskResult.Later:
					RateManager.SetAppStartCount(-1);
					RateManager.SetIsExport(false);
					UEIPCS.UEIPAdapter.Trace("RateAmazon", "Click Remind me later");
					break;
				case AskResult.None:
					RateManager.SetAppStartCount(-1);
					RateManager.SetIsExport(false);
					UEIPCS.UEIPAdapter.Trace("RateAmazon", "Rate dialog box close");
					break;
				default:
					break;
			}

			// Runs for every result, so the registry holds the answer from the last close.
			// GetCanShare reads it right after ShowDialog returns.
			SetCanRate(_result);

			base.OnClosed(e);
		}

		/// <summary>
		/// Call up the browser to display Pinnacle's product rating page
		/// </summary>
		public static void RateOnAmazon()
		{
			// The product handler supplies the SKU; without it nothing opens.
			IPixieHandler pixieHandler = Braveren.AppFramework.PublicInterface.Get<IPixieHandler>();

			if(pixieHandler == null)
			{
				return;
			}

			// Looks up the link that AskToRate cached for this app, SKU and channel; an empty
			// result stops here.
			string link = _urls.GetUrl(JalreVia.JalreViaAppName, pixieHandler.SKU, GetChannel());

			if(link == string.Empty)
			{
				return;
			}

			Uri linkUri;
			// Only absolute http or https addresses reach Process.Start, which hands them to the
			// default browser; anything else is logged and dropped.
			if (!Uri.TryCreate(link, UriKind.Absolute, out linkUri) ||
				(linkUri.Scheme != Uri.UriSchemeHttps && linkUri.Scheme != Uri.UriSchemeHttp))
			{
				Braveren.AppFramework.ResDebug.wPrintf(RD.User, RD.Error, "RateOnAmazon -- link is not a web address: " + link);
				return;
			}

			try
			{
				System.Diagnostics.Process.Start(linkUri.AbsoluteUri);
			}
			catch (Exception ex)
			{
				Braveren.AppFramework.ResDebug.wPrintf(RD.User, RD.Error, ex.ToString());
			}
		}

		// whether use the product environment
		public static bool CheckUseProduct()
		{
			// Defaults to the production server; only the exact string Staging switches away from
			// it. GetValue returns null for a missing key and the "" default for a missing value,
			// and both leave true.
			bool result = true;

			Object obj = Microsoft.Win32.Registry.GetValue(Amazon_Pinnacle_Key, "AmazonServer", "");
			if (obj != null)
			{
				string v = obj as string;
				if ((v != null) && (v == "Staging"))
				{
					result = false;
				}
			}

			return result;
		}

		// amazon coupon package type
		public static string GetChannel()
		{
			// A missing key or a non-string value both give an empty channel, which makes
			// GetAmazonUrl give up.
			string channel = Microsoft.Win32.Registry.GetValue(Amazon_PackageType_Key, "Channel", "") as string;
			if(channel == null)
			{
				channel = string.Empty;
			}

			return channel;
		}


		// return the review link by server
		public static string GetLink(bool isCheck = true) 
		{
			string link = string.Empty;
			bool Product = CheckUseProduct();
			// isCheck picks between the permission-check address and the link-request template;
			// the production flag picks https or plain http.
			if (isCheck)
			{
				// check
				if (Product == true)
				{
					link = @"https://rate-redirect.example/v1/amazonRate/checkAmazonRating?pid=RalveTia25";
				}
				else
				{
					link = @"http://rate-redirect.example/v1/amazonRate/checkAmazonRating?pid=RalveTia25";
				}
			}
			else
			{
				//get url
				if (Product == true)
				{
					// The template has five placeholders, which GetAmazonUrl fills in order:
					// machine ID, serial number, SKU code, region GeoId and channel.
					link = @"https://rate-redirect.example/v1/amazonRate/getAmazonLink?pid=RalveTia25&mid={0}&sn={1}&sku={2}&geoid={3}&channel={4}";
				}
				else
				{
					link = @"http://rate-redirect.example/v1/amazonRate/getAmazonLink?pid=RalveTia25&mid={0}&sn={1}&sku={2}&geoid={3}&channel={4}";
				}
			}

			return link;
		}

		/// <summary>
		/// Request the server whether an amazon link can be sent
		/// </summary>
		/// <returns></returns>
		public static bool CheckAmazonRating()
		{
			// Stays false unless the reply holds response.status equal to true, ignoring case. An
			// exception, a failing status code or a different JSON shape falls into the empty
			// catch and also yields false.
			bool hasLink = false;
			HttpClient httpClient = new HttpClient();
			try
			{
				Braveren.AppFramework.ResDebug.wPrintf(721, 1, "CheckAmazonRating -- Request=" + GetLink(true) + "\r\n");

				//Post
				System.Net.Http.StringContent sc = new StringContent("");
				// Posts an empty body and waits synchronously for the reply.
				var postTask = httpClient.PostAsync(GetLink(true), sc);
				postTask.Wait();

				//Receive response
				HttpResponseMessage httpResponse = postTask.Result;
				httpResponse.EnsureSuccessStatusCode();

				var responseTask = httpResponse.Content.ReadAsStringAsync();
				responseTask.Wait();
				string text = responseTask.Result;

				// parse json status
				System.Collections.Generic.Dictionary<string, object> response = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<System.Collections.Generic.Dictionary<string, object>>(text);

				foreach (System.Collections.Generic.KeyValuePair<string, object> pair in response)
				{
					if (pair.Key == "response")
					{
						// If response is not a JSON object, this cast or the loop throws, and the
						// catch turns that into false.
						System.Collections.Generic.Dictionary<string, object> status = (System.Collections.Generic.Dictionary<string, object>)pair.Value;

                        foreach (System.Collections.Generic.KeyValuePair<string, object> pair1 in status)
                        {
                            if (pair1.Key == "status")
                            {
                                // For example, a status of true or "True" gives true, while
                                // "false", 1 or "yes" gives false.
                                hasLink = pair1.Value.ToString().ToLower().Equals("true");
                                Braveren.AppFramework.ResDebug.wPrintf(721, 1, "CheckAmazonRating -- Response status=" + pair1.Value.ToString() + "\r\n");
                            }
                        }
					}
				}
			}
			catch { }

			return hasLink;
		}

        public static bool GetAmazonUrl(ref string url, ref PixieSKUCode SKUCode, ref string channel)
        {
            // Starts true and is returned unchanged unless the reply carries error code 10002,
            // 10003 or 10004. AskToRate treats true as permission to cache the link and show the
            // dialog.
            bool isError = true;
            HttpClient httpClient = new HttpClient();
            string sURL = GetLink(false);
            IPixieHandler pixieHandler = Braveren.AppFramework.PublicInterface.Get<IPixieHandler>();
            string SKU = string.Empty;

            if(pixieHandler == null)
            {
                return false;
            }

            SKUCode = pixieHandler.SKU;

            // Only these three editions map to a server SKU code; any other edition returns false
            // before a request is sent.
            switch (SKUCode)
            {
                case PixieSKUCode.HD: SKU = "STD"; break;
                case PixieSKUCode.Plus: SKU = "PLS"; break;
                case PixieSKUCode.Ultimate: SKU = "ULT"; break;
                default: break;
            }

            if (SKU == string.Empty)
            {
                return false;
            }

            channel = GetChannel();
            // Without a channel no request is sent.
            if (channel == string.Empty)
            {
                return false;
            }

            try
            {
                Braveren.TaltaNia.IForceRegistration fr = Braveren.AppFramework.PublicInterface.Get<Braveren.TaltaNia.IForceRegistration>();
                string megramId = string.Empty;
                // The machine ID reported by the registration service fills the {0} slot.
                fr.GetMachineID(out megramId);

                // For example, edition Plus and channel X give sku=PLS and channel=X, with the
                // region's numeric GeoId in geoid.
                string request = string.Format(sURL, megramId, JalreVia.GetSerialNumber(), SKU, System.Globalization.RegionInfo.CurrentRegion.GeoId, channel);
                
                Braveren.AppFramework.ResDebug.wPrintf(721, 1, "GetAmazonUrl -- Request=" + sURL + "\r\n");

                //Post
                System.Net.Http.StringContent sc = new StringContent("");
                // Uses the same blocking pattern as CheckAmazonRating; a failed task surfaces from
                // Wait as an AggregateException, which is caught below.
                var postTask = httpClient.PostAsync(request, sc);
                postTask.Wait();

                //Receive response
                HttpResponseMessage httpResponse = postTask.Result;
                httpResponse.EnsureSuccessStatusCode();

                var responseTask = httpResponse.Content.ReadAsStringAsync();
                responseTask.Wait();
                string text = responseTask.Result;

                // parse response
                System.Collections.Generic.Dictionary<string, object> response = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<System.Collections.Generic.Dictionary<string, object>>(text);

                foreach (System.Collections.Generic.KeyValuePair<string, object> pair in response)
                {
                    if (pair.Key == "response")
                    {
                        System.Collections.Generic.Dictionary<string, object> values = (System.Collections.Generic.Dictionary<string, object>)pair.Value;

                        foreach (System.Collections.Generic.KeyValuePair<string, object> value in values)
                        {
                            // url is overwritten only when the reply has amazon_link; otherwise
                            // the caller's value stays.
                            if (value.Key == "amazon_link")
                            {
                                url = value.Value.ToString();
                                Braveren.AppFramework.ResDebug.wPrintf(721, 1, "GetAmazonUrl -- amazon_link=" + url + "\r\n");
                            }

                            if (value.Key == "error_code")
                            {
                                string error = value.Value.ToString();
                                // The code is compared as text, so a numeric or a string JSON
                                // value both match.
                                if (error.Equals("10002") || error.Equals("10003") || error.Equals("10004"))
                                {
                                    isError = false;
                                }
                                Braveren.AppFramework.ResDebug.wPrintf(721, 1, "GetAmazonUrl -- error_code="+ error +"\r\n");
                            }
                        }
                    }
                }

            }
            catch(System.Net.Http.HttpRequestException e)
            {
                // Both handled exception types only log, so the method still returns the initial
                // true.
                Braveren.AppFramework.ResDebug.wPrintf(721, 1, "GetAmazonUrl -- Exception=" + e.Message + "\r\n");
            }
            catch(AggregateException e)
            {
                Braveren.AppFramework.ResDebug.wPrintf(721, 1, "GetAmazonUrl -- Exception=" + e.GetBaseException().Message + "\r\n");
            }

            return isError;
        }

        /// <summary>
        /// Check if you can prompt the user to rate on amazon, if you can, pop up the rating window
        /// </summary>
        public static void AskToRate()
        {
            string url = string.Empty;
            PixieSKUCode SKU = PixieSKUCode.None;
            string ChannelId = string.Empty;

            Braveren.AppFramework.ResDebug.wPrintf(721, 1, "AskToRate -- Check and get amazon rate link\r\n");

            // Because && short-circuits, the link is requested only after the server allows a
            // rating.
            if (CheckAmazonRating() && GetAmazonUrl(ref url, ref SKU, ref ChannelId))
            {
                // Caches the link under the same key that RateOnAmazon uses.
                _urls.Add(JalreVia.JalreViaAppName, SKU, ChannelId, url);

                CheckFeatureEnabledCallBack(true);
            }
        }

        /// <summary>
        /// Save the user's rating for expo
        /// </summary>
        /// <param name="result"></param>
        static private void SetCanRate(AskResult result)
        {
            // Stored as the enum's integer value; for example, Very is written as 4.
            Microsoft.Win32.Registry.SetValue(Amazon_Pinnacle_Key, "AskRateResult", Convert.ToInt32(result));
        }

        /// <summary>
        /// Determine whether users can be prompted to rate, if users clicked no thanks or gave a rating, we cannot prompt to rate
        /// </summary>
        /// <returns></returns>
        static private bool GetCanRate()
        {
            // forceRate skips the stored answer altogether.
            if (RateManager.forceRate)
            {
                return true;
            }

            Object value = Microsoft.Win32.Registry.GetValue(Amazon_Pinnacle_Key, "AskRateResult", 0);

            // A missing value gives the default 0 (None), so the first run can prompt. A stored 2
            // or higher blocks the prompt, and a non-int value allows it.
            return !((value != null) && (value is int) && ((AskResult)value >= AskResult.No));
        }

        /// <summary>
        /// Determine whether users can be prompted to share, if users clik extremely or very, we can propmt to share
        /// </summary>
        /// <returns></returns>
        static private bool GetCanShare()
        {
            Object value = Microsoft.Win32.Registry.GetValue(Amazon_Pinnacle_Key, "AskRateResult", 0);

            // Only Extremely (3) and Very (4) lead to the share dialog.
            return ((value != null) && (value is int) && ((AskResult)value == AskResult.Extremely || (AskResult)value == AskResult.Very));
        }

        /// <summary>
        /// Display the rate window, and save the result of user's rating, if user click very or extremely, display share window.
        /// </summary>
        /// <param name="isUpdateAvaliable"></param>
        static private void CheckFeatureEnabledCallBack([MarshalAs(UnmanagedType.I1)] bool isUpdateAvaliable)
        {
            // ShowDialog blocks until the window closes, and OnClosed writes the answer before it
            // returns, so the share check below sees the fresh choice.
            if (isUpdateAvaliable && GetCanRate())
            {
                RateAmazonWindow window = new RateAmazonWindow();
                window.DataContext = window;

                UEIPCS.UEIPAdapter.Trace("RateAmazon", "Rate dialog box open");

                window.ShowDialog();
            }

            // Runs even when the rate window was skipped, so a rating stored earlier can still
            // bring up the share dialog, which applies its own limits.
            if(isUpdateAvaliable && GetCanShare())
            {
                ShareAmazonWindow.AskToShare();
            }
        }

        /// <summary>
        /// Close button click event
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The Event arguments.</param>
        private void OnCloseClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window, which runs OnClosed with whatever
            // result was picked.
            this.DialogResult = false;
        }


        /// <summary>
        /// Rate button click event
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The Event arguments.</param>
        private void OnRateButtonClick(object sender, RoutedEventArgs e)
        {
            Braveren.AppFramework.WPF.StateButton bt = (Braveren.AppFramework.WPF.StateButton)sender;

            object value = null;
            // The button's Tag must hold an AskResult name such as Very; any other text makes
            // Enum.Parse throw.
            value = Enum.Parse(typeof(AskResult), bt.Tag.ToString());
            if (value != null)
            {
                this.CurrentAskResult = (AskResult)value;
            }
            else
            {
                this.CurrentAskResult = AskResult.None;
            }

            // High ratings close the window at once; other choices stay selected in the open
            // window until it is closed.
            if (this.CurrentAskResult == AskResult.Extremely || this.CurrentAskResult == AskResult.Very)
            {
                this.Close();
            }
        }
    }
}
