/*
 * A WPF tile shows one app-store product and, on click, either launches the locally installed
 * program or downloads and quietly installs it. Display values arrive through dependency
 * properties whose change callbacks copy them into named child controls and into the private
 * product field, which most later steps switch on. The click handler resolves an install path from
 * the local-machine registry. If it finds one, it starts or activates the program with an
 * encrypted login payload built from the saved user config. Otherwise DownLoadApp runs
 * DownLoadFile on a background task, then InstallAppFile runs msiexec and launches the result,
 * while isDownloading blocks overlapping downloads and tracking calls record each stage.
 */
using Editor.Domain.Common;
using Editor.Domain.Config;
using Privonex.MainSDK;
using Privonex.Tracking;
using Privonex.Tracking.model;
using Microsoft.Win32;
using Pro.Common;
using Pro.Common.FileHelper;
using Pro.EditorQH360Enterprise.Config;
using Pro.ExControls.Windows;
using Pro.Launcher.Controls;
using Pro.Launcher.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Pro.EditorQH360Enterprise.Module.AppStoreModule
{
	public partial class AppItem : UserControl
	{
		/// <summary>
		/// AppIcon and AppIconBit both write Image_AppIcon.Source, so whichever of the two was set
		/// last decides the shown icon.
		/// </summary>
		private static readonly DependencyProperty AppIconProperty = DependencyProperty.Register("AppIcon", typeof(ImageSource), typeof(AppItem), new PropertyMetadata(null, (DependencyObject d, DependencyPropertyChangedEventArgs e) =>
		{
			AppItem appItem = d as AppItem;
			if (appItem == null)
			{
				return;
			}
			appItem.Image_AppIcon.Source = appItem.AppIcon;
		}));

		private static readonly DependencyProperty AppIconBitProperty = DependencyProperty.Register("AppIconBit", typeof(BitmapImage), typeof(AppItem), new PropertyMetadata(null, (DependencyObject d, DependencyPropertyChangedEventArgs e) =>
		{
			AppItem appItem = d as AppItem;
			if (appItem == null)
			{
				return;
			}
			appItem.Image_AppIcon.Source = appItem.AppIconBit;
		}));

		private static readonly DependencyProperty AppNameProperty = DependencyProperty.Register("AppName", typeof(string), typeof(AppItem), new PropertyMetadata(string.Empty, (DependencyObject d, DependencyPropertyChangedEventArgs e) =>
		{
			AppItem appItem = d as AppItem;
			if (appItem == null)
			{
				return;
			}
			appItem.Label_AppName.Content = appItem.AppName;
		}));

		private static readonly DependencyProperty AppContentProperty = DependencyProperty.Register("AppContent", typeof(string), typeof(AppItem), new PropertyMetadata(string.Empty, (DependencyObject d, DependencyPropertyChangedEventArgs e) =>
		{
			AppItem appItem = d as AppItem;
			if (appItem == null)
			{
				return;
			}
			appItem.TextBlock_Content.Text = appItem.AppContent;
		}));

		/// <summary>
		/// WPF runs this callback only when the value actually changes, so the product field is
		/// updated only by a real change of ProductType or by the ModelProduct callback.
		/// </summary>
		private static readonly DependencyProperty ProductTypeProperty = DependencyProperty.Register("ProductType", typeof(EProduct), typeof(AppItem), new PropertyMetadata(EProduct.Unkown, (DependencyObject d, DependencyPropertyChangedEventArgs e) =>
		{
			AppItem appItem = d as AppItem;
			if (appItem == null)
			{
				return;
			}
			appItem.product = appItem.ProductType;
		}));

		/// <summary>
		/// Needs a non-null ModelProduct with a non-null Detailed. Setting ProductType here also
		/// fires the ProductType callback, which writes the product field before the next line
		/// writes it again.
		/// </summary>
		private static readonly DependencyProperty ModelProductProperty = DependencyProperty.Register("ModelProduct", typeof(MProduct), typeof(AppItem), new PropertyMetadata(null, (DependencyObject d, DependencyPropertyChangedEventArgs e) =>
		{
			AppItem appItem = d as AppItem;
			appItem.Label_AppName.Content = appItem.ModelProduct.AppName;
			appItem.TextBlock_Content.Text = appItem.ModelProduct.Detailed.Desc;
			appItem.ProductType = appItem.ModelProduct.AppType;
			appItem.product = appItem.ModelProduct.AppType;
			appItem.downLoadAppName = appItem.ModelProduct.AppName;
		}));

		/// <summary>
		/// Set on the UI side in DownLoadApp and cleared in DownLoadFile's finally block, so it
		/// spans exactly one download attempt.
		/// </summary>
		private bool isDownloading;

		private EProduct product;

		/// <summary>
		/// Filled only from ModelProduct and used only in the install-failure message.
		/// </summary>
		private string downLoadAppName;
		
		public ImageSource AppIcon
		{
			get
			{
				return (ImageSource)GetValue(AppIconProperty);
			}
			set
			{
				SetValue(AppIconProperty, value);
			}
		}

		public BitmapImage AppIconBit
		{
			get
			{
				return (BitmapImage)GetValue(AppIconBitProperty);
			}
			set
			{
				SetValue(AppIconBitProperty, value);
			}
		}

		public string AppName
		{
			get
			{
				return (string)GetValue(AppNameProperty);
			}
			set
			{
				SetValue(AppNameProperty, value);
			}
		}

		public string AppContent
		{
			get
			{
				return (string)GetValue(AppContentProperty);
			}
			set
			{
				SetValue(AppContentProperty, value);
			}
		}

		public EProduct ProductType
		{
			get
			{
				return (EProduct)GetValue(ProductTypeProperty);
			}
			set
			{
				SetValue(ProductTypeProperty, value);
			}
		}

		public MProduct ModelProduct
		{
			get
			{
				return (MProduct)GetValue(ModelProductProperty);
			}
			set
			{
				SetValue(ModelProductProperty, value);
			}
		}

		public AppItem()
		{
			downLoadAppName = string.Empty;
			InitializeComponent();
			// The handler is attached after InitializeComponent because Button_DownLoad exists
			// only once the XAML has been loaded.
			Button_DownLoad.Click += Button_DownLoad_Click;
		}

		/// <summary>
		/// Sorts the product field into groups: standalone editors launch or download themselves,
		/// browser-hosted products depend on the EditorBrower install, AppMarket opens a dialog,
		/// and EditorBrower launches with no payload. Any other value does nothing beyond the first
		/// tracking call.
		/// </summary>
		public void Button_DownLoad_Click(object sneder, RoutedEventArgs args)
		{
			try
			{
				string appFullPath = string.Empty;
				// Logged before any branch, so every click is tracked whatever happens next.
				TrackingManager.ClickV2(EModuleCodeV2.AppStoreModule, 2001000L, "应用点击下载-" + product.GetAttachBinderData(), "");
				switch (product)
				{
				case EProduct.EditorPPTV:
				case EProduct.EditorShenMa:
				case EProduct.EditorBaidu:
				case EProduct.EditorTencent:
				case EProduct.EditorWeixin:
					// A non-empty path means the registry points at an existing file, so the
					// program is opened instead of downloaded.
					appFullPath = GetAppFullPath(product);
					if (!string.IsNullOrEmpty(appFullPath) || appFullPath != string.Empty)
					{
						// The encrypted login payload is passed as the command line;
						// OpenEditorProcess first tries to bring an already running copy forward.
						string myLoginWebUrlDecr2 = GetMyLoginWebUrlDecr(product);
						if (!OpenEditorProcess(appFullPath, myLoginWebUrlDecr2))
						{
							MessageDialog.Show("打开应用程序失败，请稍后重试！", "提示");
						}
						else
						{
							TrackingManager.ClickV2(EModuleCodeV2.AppStoreModule, 2001003L, string.Concat(product.GetAttachBinderData(), "-本地启动"), "");
						}
					}
					else
					{
						DownLoadApp(product);
					}
					break;
				case EProduct.EditorFirefox:
				case EProduct.EditorChrome:
				case EProduct.EditorIE11:
				case EProduct.EditorIE9:
				case EProduct.EditorIE8:
				case EProduct.EditorSogouM:
				case EProduct.EditorMSEdge:
				case EProduct.EditorQ1:
				case EProduct.EditorQ1M:
				case EProduct.EditorASMilkM:
				case EProduct.EditorWZTencentM:
				case EProduct.EditorWZHuyaM:
				case EProduct.EditorOpera:
				case EProduct.EditorSogou:
				case EProduct.EditorSafari:
				case EProduct.EditorUCM:
				case EProduct.EditorQQM:
					// All of these products run inside the EditorBrower host, so its install path
					// is looked up rather than one for the product itself.
					appFullPath = GetAppFullPath(EProduct.EditorBrower);
					if (!string.IsNullOrEmpty(appFullPath) || appFullPath != string.Empty)
					{
						try
						{
							if (File.Exists(appFullPath))
							{
								FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(appFullPath);
								Version comparand = new Version("8.2.1.1400");
								Version version = new Version(versionInfo.FileVersion);
								if (version > comparand)
								{
									string myLoginWebUrlDecr = GetMyLoginWebUrlDecr(product);
									if (!OpenBrowserInnerWebProcess(appFullPath, myLoginWebUrlDecr))
									{
										MessageDialog.Show("打开应用程序失败，请稍后重试！", "提示");
									}
									else
									{
										TrackingManager.ClickV2(EModuleCodeV2.AppStoreModule, 2001003L, string.Concat(product.GetAttachBinderData(), "-本地启动(新版Editor8)"), "");
									}
									// Returns rather than breaks once the payload has been handed
									// to the host, so the outer break is never reached on this
									// path.
									return;
								}
							}
						}
						catch (Exception ex)
						{
							Log.Print.Error("Button_DownLoad_Click", ex);
						}
					}
					else
					{
						// Downloads the host installer, but InstallAppFile later chooses tracking
						// and launch by the product field, which still holds the browser-hosted
						// product.
						DownLoadApp(EProduct.EditorBrower);
					}
					break;
				case EProduct.AppMarket:
					// Shown modally and owned by the main window, so the handler blocks until the
					// dialog closes.
					new Applet
					{
						Owner = Application.Current.MainWindow,
						WindowStartupLocation = WindowStartupLocation.CenterOwner
					}.ShowDialog();
					break;
				case EProduct.EditorBrower:
					appFullPath = GetAppFullPath(product);
					if (!string.IsNullOrEmpty(appFullPath) || appFullPath != string.Empty)
					{
						// The host itself is started with empty arguments, so no login payload
						// reaches it on this path.
						if (!OpenEditorProcess(appFullPath, string.Empty))
						{
							MessageDialog.Show("打开应用程序失败，请稍后重试！", "提示");
						}
						else
						{
							TrackingManager.ClickV2(EModuleCodeV2.AppStoreModule, 2001003L, string.Concat(product.GetAttachBinderData(), "-本地启动"), "");
						}
					}
					else
					{
						DownLoadApp(product);
					}
					break;
				}
			}
			catch (Exception ex)
			{
				Log.Print.Error("Button_DownLoad_Click", ex);
			}
		}

		/// <summary>
		/// Called from the download worker thread, so the progress value is marshalled onto the
		/// control's dispatcher; an argument of 0 resets the bar after an install.
		/// </summary>
		private void SetDownProcess(long aValue)
		{
			try
			{

                InvokeHelper.Invoke(this, delegate
                {
                    ProgressBar_DownLoad.Value = aValue;
                }, DispatcherPriority.Normal);
			}
			catch (Exception ex)
			{
				Log.Print.Error("InvokeHelper.Invoke", ex);
			}
		}

		/// <summary>
		/// The flag is checked and set before the task starts, so a second click while a download
		/// runs returns at once. The button is disabled for the same span and re-enabled by the
		/// continuation whether the download succeeded or not.
		/// </summary>
		private void DownLoadApp(EProduct product)
		{
			try
			{
				if (isDownloading)
				{
					return;
				}
				isDownloading = true;
				InvokeHelper.Invoke(this, delegate
				{
					Button_DownLoad.IsEnabled = false;
				}, DispatcherPriority.Normal);
				// Created cold and started only after ContinueWith, so the continuation is
				// attached before the work can finish. DownLoadFile catches its own exceptions and
				// returns false, so reading Result in the continuation does not rethrow.
				Task<bool> task = new Task<bool>(() => DownLoadFile(product));
				task.ContinueWith(delegate(Task<bool> completedTask)
				{
					if (completedTask.Result)
					{
						// Install runs only after a successful download, and the progress bar is
						// reset only after the installer has finished.
						InstallAppFile(product);
						SetDownProcess(0L);
					}
					InvokeHelper.Invoke(this, delegate
					{
						Button_DownLoad.IsEnabled = true;
					}, DispatcherPriority.Normal);
				});
				task.Start();
			}
			catch (Exception ex)
			{
				Dispatcher.Invoke(new Action(delegate
				{
					Button_DownLoad.IsEnabled = true;
				}));
				Log.Print.Error("DownLoadApp", ex);
			}
		}

		/// <summary>
		/// Runs on the continuation thread. The downloaded package is passed to msiexec with /i and
		/// /qn, in a hidden window, and WaitForExit blocks this worker until the installer ends.
		/// </summary>
		private void InstallAppFile(EProduct product)
		{
			try
			{
				Process process = Process.Start(new ProcessStartInfo("msiexec.exe", "/i \"" + EditorConfig.DownLoadAppFilePath(product) + "\" /qn")
				{
					WindowStyle = ProcessWindowStyle.Hidden
				});
				process.WaitForExit();
				process.Close();
				process.Dispose();
				// The registry is read again after the install; an empty path here is treated as a
				// failed download.
				string appFullPath = GetAppFullPath(product);
				if (string.IsNullOrEmpty(appFullPath) || appFullPath == string.Empty)
				{
					InvokeHelper.Invoke(this, delegate
					{
						MessageDialog.Show("下载失败，请稍后重试！", "提示");
					}, DispatcherPriority.Normal);
					return;
				}
				// Product types not listed in this switch are installed and launched without an
				// install tracking event.
				switch (this.product)
				{
				case EProduct.EditorFirefox:
				case EProduct.EditorChrome:
				case EProduct.EditorIE11:
				case EProduct.EditorIE9:
				case EProduct.EditorIE8:
				case EProduct.EditorSogouM:
				case EProduct.EditorMSEdge:
				case EProduct.EditorQ1:
				case EProduct.EditorOpera:
				case EProduct.EditorSogou:
				case EProduct.EditorSafari:
					TrackingManager.ClickV2(EModuleCodeV2.AppStoreModule, 2001002L, this.product.GetAttachBinderData() + "-安装(新版Editor8)", "");
					break;
				case EProduct.EditorPPTV:
				case EProduct.EditorShenMa:
				case EProduct.EditorBaidu:
					TrackingManager.ClickV2(EModuleCodeV2.AppStoreModule, 2001002L, this.product.GetAttachBinderData() + "-安装", "");
					break;
				case EProduct.EditorBrower:
					TrackingManager.ClickV2(EModuleCodeV2.AppStoreModule, 2001002L, this.product.GetAttachBinderData() + "-安装", "");
					break;
				}
				// The returned payload is discarded; OpenInnerWebProcess builds its own from the
				// product field.
				GetMyLoginWebUrlDecr(this.product);
				// Dispatch is by the product field, so a browser-hosted product opens through the
				// host's path with the payload, and a type not listed in OpenInnerWebProcess
				// reports failure.
				if (!OpenInnerWebProcess(appFullPath, this.product))
				{
					MessageDialog.Show(string.Format("下载\"{0}\"完成，安装失败，请稍后重试！", downLoadAppName), "提示");
				}
				else
				{
					switch (this.product)
					{
					case EProduct.EditorFirefox:
					case EProduct.EditorChrome:
					case EProduct.EditorIE11:
					case EProduct.EditorIE9:
					case EProduct.EditorIE8:
					case EProduct.EditorSogouM:
					case EProduct.EditorMSEdge:
					case EProduct.EditorQ1:
					case EProduct.EditorOpera:
					case EProduct.EditorSogou:
					case EProduct.EditorSafari:
						TrackingManager.ClickV2(EModuleCodeV2.AppStoreModule, 2001003L, string.Concat(this.product.GetAttachBinderData(), "-本地启动(新版Editor8)"), "");
						break;
					case EProduct.EditorPPTV:
					case EProduct.EditorShenMa:
					case EProduct.EditorBaidu:
						TrackingManager.ClickV2(EModuleCodeV2.AppStoreModule, 2001003L, string.Concat(this.product.GetAttachBinderData(), "-本地启动"), "");
						break;
					case EProduct.EditorBrower:
						TrackingManager.ClickV2(EModuleCodeV2.AppStoreModule, 2001003L, string.Concat(this.product.GetAttachBinderData(), "-本地启动"), "");
						break;
					}
				}
			}
			catch (Exception ex)
			{
				Log.Print.Error("InstallAppFile", ex);
			}
		}

		/// <summary>
		/// Streams the installer from the URL chosen by product type to the save path from
		/// EditorConfig, in 1024-byte chunks, and reports progress after each chunk. Any exception
		/// is logged and turned into false.
		/// </summary>
		private bool DownLoadFile(EProduct product)
		{
			Stream stream = null;
			Stream stream2 = null;
			try
			{
				string downFileSavePath = EditorConfig.DownLoadAppFilePath(product);
				if (downFileSavePath == string.Empty)
				{
					return false;
				}
				string downLoadAppUrl = GetDownLoadAppUrl(product);
				if (downLoadAppUrl == string.Empty)
					return false;

				long num = 0L;
				byte[] array = new byte[1024];
				HttpWebResponse httpWebResponse = (HttpWebResponse)WebRequest.Create(downLoadAppUrl).GetResponse();
				// ContentLength is -1 when the server sends no length. The bar's maximum is the
				// length plus ten percent: for 10,000,000 bytes the maximum is 11,000,000, so a
				// complete download leaves the bar at about 91 percent.
				long totalBytes = httpWebResponse.ContentLength;
				InvokeHelper.Invoke(this, delegate
				{
					ProgressBar_DownLoad.Maximum = totalBytes + totalBytes * 0.1;
				}, DispatcherPriority.Normal);
				stream = httpWebResponse.GetResponseStream();
				stream2 = new FileStream(downFileSavePath, FileMode.Create);
				// Read returns 0 only at end of stream; num holds the running byte total that
				// drives the progress bar.
				int num2 = stream.Read(array, 0, array.Length);
				while (num2 > 0)
				{
					num = num2 + num;
					stream2.Write(array, 0, num2);
					SetDownProcess(num);
					num2 = stream.Read(array, 0, array.Length);
				}
				// Reached only after the whole body is written, so this event records a finished
				// transfer.
				switch (this.product)
				{
				case EProduct.EditorFirefox:
				case EProduct.EditorChrome:
				case EProduct.EditorIE11:
				case EProduct.EditorIE9:
				case EProduct.EditorIE8:
				case EProduct.EditorSogouM:
				case EProduct.EditorMSEdge:
				case EProduct.EditorQ1:
				case EProduct.EditorOpera:
				case EProduct.EditorSogou:
				case EProduct.EditorSafari:
					TrackingManager.ClickV2(EModuleCodeV2.AppStoreModule, 2001001L, this.product.GetAttachBinderData() + "-开始下载(新版Editor8)", "");
					break;
				case EProduct.EditorPPTV:
				case EProduct.EditorShenMa:
				case EProduct.EditorBaidu:
					TrackingManager.ClickV2(EModuleCodeV2.AppStoreModule, 2001001L, this.product.GetAttachBinderData() + "-开始下载", "");
					break;
				case EProduct.EditorBrower:
					TrackingManager.ClickV2(EModuleCodeV2.AppStoreModule, 2001001L, this.product.GetAttachBinderData() + "-开始下载", "");
					break;
				}
				return true;
			}
			catch (Exception ex)
			{
				Log.Print.Error("DownLoadFile", ex);
				return false;
			}
			finally
			{
				// Runs on every exit, including the early returns, so isDownloading is cleared
				// before the continuation re-enables the button.
				if (stream != null)
				{
					stream.Dispose();
				}
				if (stream2 != null)
				{
					stream2.Dispose();
				}
				isDownloading = false;
			}
		}

		/// <summary>
		/// The settings are read from UserConfig/UserConfig.ini under the application base folder,
		/// section ManagerServer, key UserTemp, then decrypted and parsed as JSON. A missing
		/// folder, empty value, failed decryption, null result or any exception all yield an empty
		/// list, never null.
		/// </summary>
		private List<MUserTemp> GetUserTemp()
		{
			try
			{
				string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UserConfig");
				if (!Directory.Exists(path))
				{
					return new List<MUserTemp>();
				}
				path = Path.Combine(path, "UserConfig.ini");
				string text = new IniFileHelper(path).ReadString("ManagerServer", "UserTemp", string.Empty);
				if (string.IsNullOrEmpty(text))
				{
					return new List<MUserTemp>();
				}
				text = Pro.Common.MyEncryptor.Local.MyDecryption(text);
				if (string.IsNullOrEmpty(text))
				{
					return new List<MUserTemp>();
				}
				List<MUserTemp> list = MyJson.Deserialize<List<MUserTemp>>(text);
				if (list == null)
				{
					return new List<MUserTemp>();
				}
				return list;
			}
			catch (Exception ex)
			{
				Log.Print.Error("GetUserTemp", ex);
				return new List<MUserTemp>();
			}
		}

		/// <summary>
		/// Builds the encrypted login payload passed to launched programs. EditorBrower is sent as
		/// Unkown in the normal path, but the catch path keeps the original type with empty
		/// credentials.
		/// </summary>
		private string GetMyLoginWebUrlDecr(EProduct type)
		{
			try
			{
				EProduct product = type;
				if (EProduct.EditorBrower == product)
				{
					product = EProduct.Unkown;
				}
				List<MUserTemp> userTemp = GetUserTemp();
				// With no saved entries, this fresh MUserTemp supplies whatever credential values
				// it defaults to.
				MUserTemp mUserTemp = new MUserTemp();
				if (userTemp != null && userTemp.Count > 0)
				{
					// Starts from the first entry and takes the last entry flagged IsDefault. For
					// entries A (default), B and C (default), C is used; if none is flagged, A is
					// used.
					mUserTemp = userTemp[0];
					foreach (MUserTemp item in userTemp)
					{
						if (item != null && item.IsDefault)
						{
							mUserTemp = item;
						}
					}
				}
				string myLoginWebUrl = MyJson.SerializeObject(new MPlatLoginInfo
				{
					un = mUserTemp.un,
					up = mUserTemp.up,
					PoductType = product
				});
				return Pro.Common.MyEncryptor.Local.MyEncryption(myLoginWebUrl);
			}
			catch (Exception ex)
			{
				Log.Print.Error("GetMyLoginWebUrlDecr Error!" + ex.Message);
				string myLoginWebUrl2 = MyJson.SerializeObject(new MPlatLoginInfo
				{
					un = "",
					up = "",
					PoductType = type
				});
				return Pro.Common.MyEncryptor.Local.MyEncryption(myLoginWebUrl2);
			}
		}

		/// <summary>
		/// Each listed product type maps to a configured host, and the fixed query suffix is
		/// appended to it. A type not listed keeps the empty host, so the result is the suffix
		/// alone.
		/// </summary>
		private string GetDownLoadAppUrl(EProduct type)
		{
			string text = string.Empty;
			switch (type)
			{
			case EProduct.EditorPPTV:
				text = URLConfigs.EditorDianjing_DownloadHost;
				break;
			case EProduct.EditorShenMa:
				text = URLConfigs.EditorShenma_DownloadHost;
				break;
			case EProduct.EditorBaidu:
				text = URLConfigs.EditorBaidu_DownloadHost;
				break;
			case EProduct.EditorTencent:
				text = URLConfigs.EditorTencent_DownloadHost;
				break;
			case EProduct.EditorWeixin:
				text = URLConfigs.EditorWeixin_DownloadHost;
				break;
			case EProduct.EditorBrower:
				text = URLConfigs.XLPlat_DownloadHost;
				break;
			}
			return text + "&uid=YOUR_UID&edid=-1&cid=-1&source_id=1001001";
		}

		private bool OpenInnerWebProcess(string localAppPath, EProduct type)
		{
			try
			{
				// The payload is built from the product field, not the type parameter, so both
				// come from the same product only when the caller passes this.product.
				string myLoginWebUrlDecr = GetMyLoginWebUrlDecr(product);
				switch (type)
				{
				case EProduct.EditorBrower:
				case EProduct.EditorFirefox:
				case EProduct.EditorChrome:
				case EProduct.EditorIE11:
				case EProduct.EditorIE9:
				case EProduct.EditorIE8:
				case EProduct.EditorSogouM:
				case EProduct.EditorMSEdge:
				case EProduct.EditorQ1:
				case EProduct.EditorOpera:
				case EProduct.EditorSogou:
				case EProduct.EditorSafari:
					return OpenBrowserInnerWebProcess(localAppPath, myLoginWebUrlDecr);
				case EProduct.EditorPPTV:
				case EProduct.EditorShenMa:
				case EProduct.EditorBaidu:
					return OpenEditorProcess(localAppPath, myLoginWebUrlDecr);
				default:
					return false;
				}
			}
			catch (Exception ex)
			{
				Log.Print.Error("OpenInnerWebProcess", ex);
				return false;
			}
		}

		/// <summary>
		/// Derives a process name from the file name at the end of the install path: for a path
		/// ending in \SMSandbox.exe it searches for SMSandbox. A path whose file name lacks ".exe",
		/// such as one ending in .plg, returns false, so the caller starts a new process.
		/// </summary>
		private bool ActivateRunningProcess(string loginWebUrl)
		{
			try
			{
				string appFullPath = GetAppFullPath(product);
				if (appFullPath.LastIndexOf("\\") <= 0)
				{
					return false;
				}
				string processName = appFullPath.Substring(appFullPath.LastIndexOf("\\") + 1);
				if (processName.IndexOf(".exe") <= 0)
				{
					return false;
				}
				// Replace strips every ".exe" occurrence in the name, not only the extension.
				processName = processName.Replace(".exe", "");
				Process[] processes = Process.GetProcessesByName(processName);
				if (processes == null || processes.Length == 0)
				{
					return false;
				}
				// Every matching process with a main window is brought forward. The method returns
				// true even when none had a window, and the caller then starts no new process.
				foreach (Process process in processes)
				{
					IntPtr handle = process.MainWindowHandle;
					if (handle != IntPtr.Zero)
					{
						ManagerLoginHelper.SwitchToThisWindow(handle, true);
					}
				}
				// The extra notice appears only for a single running EditorPPTV instance, and only
				// when the shell product is not EditorDianjing.
				if (processes.Count() == 1 && product == EProduct.EditorPPTV && ProductConfig.ShellProductType != EProduct.EditorDianjing)
				{
					MessageDialog.Show("程序已在运行！", "提示");
				}
				return true;
			}
			catch (Exception ex)
			{
				Log.Print.Error(ex);
				return false;
			}
		}

		/// <summary>
		/// Goes on only when ManagerLoginHelper.ShowApplication succeeds. After a 200 ms wait it
		/// looks for "Editor" processes and sends the payload to the first one that has a main
		/// window, then returns true. If no process has a window, it returns false and the caller
		/// starts a new one.
		/// </summary>
		private bool SendToRunningBrowser(string loginWebUrl)
		{
			try
			{
				string processName = "Editor";
				if (!ManagerLoginHelper.ShowApplication("Editor8"))
				{
					return false;
				}
				Thread.Sleep(200);
				Process[] processes = Process.GetProcessesByName(processName);
				if (processes == null || processes.Length == 0)
				{
					return false;
				}
				foreach (Process process in processes)
				{
					IntPtr handle = process.MainWindowHandle;
					if (handle != IntPtr.Zero)
					{
						ManagerLoginHelper.SwitchToThisWindow(handle, true);
						// The byte count uses the system default ANSI encoding, and one is added
						// for the terminator: a 40-character ASCII payload gives cData 41.
						int length = Encoding.Default.GetBytes(loginWebUrl).Length;
						ManagerLoginHelper.COPYDATASTRUCT copyData;
						copyData.dwData = (IntPtr)100;
						copyData.lpData = loginWebUrl;
						copyData.cData = length + 1;
						ManagerLoginHelper.SendMessage(handle.ToInt32(), 74, 0, ref copyData);
						return true;
					}
				}
				return false;
			}
			catch (Exception ex)
			{
				Log.Print.Error("SendToRunningBrowser", ex);
				return false;
			}
		}

		/// <summary>
		/// Reuses a running host when the payload can be delivered to it; otherwise starts the host
		/// with the payload as its command line. Start returns true when a new process was
		/// launched.
		/// </summary>
		private bool OpenBrowserInnerWebProcess(string localAppPath, string localLoginWebUrl)
		{
			if (SendToRunningBrowser(localLoginWebUrl))
			{
				return true;
			}
			return new Process
			{
				StartInfo = 
				{
					FileName = localAppPath,
					Arguments = localLoginWebUrl
				}
			}.Start();
		}

		/// <summary>
		/// Same pattern as the browser path, but reuse only activates existing windows and passes
		/// them no payload.
		/// </summary>
		private bool OpenEditorProcess(string localAppPath, string localLoginWebUrl)
		{
			if (ActivateRunningProcess(localLoginWebUrl))
			{
				return true;
			}
			return new Process
			{
				StartInfo = 
				{
					FileName = localAppPath,
					Arguments = localLoginWebUrl
				}
			}.Start();
		}

		/// <summary>
		/// Maps a product type to a registry subkey and, for sandboxed products, a sibling .plg
		/// file next to the installed executable. Firefox, Chrome and IE11 try their own subkey
		/// first and fall back to the sandbox form. Unlisted types, missing installs and exceptions
		/// give an empty string.
		/// </summary>
		public static string GetAppFullPath(EProduct type)
		{
			try
			{
				switch (type)
				{
				case EProduct.EditorSogou:
					return GetInstallPath("Sogou_v_2345.exe");
				case EProduct.EditorPPTV:
					return GetInstallPath("", "PPTVSandbox.plg");
				case EProduct.EditorShenMa:
					return GetInstallPath("SMSandbox.exe", "Sm.plg");
				case EProduct.EditorQ1:
					return GetInstallPath("", "Q1Sandbox.plg");
				case EProduct.EditorFirefox:
				{
					string installPath5 = GetInstallPath("Firefox.exe");
					if (string.IsNullOrEmpty(installPath5))
					{
						return GetInstallPath("Sandbox.exe", "Firefox.plg");
					}
					return installPath5;
				}
				case EProduct.EditorBaidu:
					return GetInstallPath("Sandbox.exe", "Baidu.plg");
				case EProduct.EditorTencent:
					return GetInstallPath("TencentSandbox.exe", "TencentSandbox.plg");
				case EProduct.EditorWeixin:
					return GetInstallPath("WxSandbox.exe", "WxSandbox.plg");
				case EProduct.EditorIE9:
					return GetInstallPath("SMSandbox.exe", "Editor9.plg");
				case EProduct.EditorBrower:
					return GetInstallPath("Editor.exe");
				case EProduct.EditorChrome:
				{
					string installPath3 = GetInstallPath("Chrome.exe");
					if (string.IsNullOrEmpty(installPath3))
					{
						return GetInstallPath("", "Chrome.plg");
					}
					return installPath3;
				}
				case EProduct.EditorIE11:
				{
					string installPath6 = GetInstallPath("IE11.exe");
					if (string.IsNullOrEmpty(installPath6))
					{
						return GetInstallPath("SMSandbox.exe", "IE11.plg");
					}
					return installPath6;
				}
				case EProduct.EditorMSEdge:
					return GetInstallPath("Sandbox.exe", "MSEdge.plg");
				case EProduct.EditorSafari:
					return GetInstallPath("Safari.exe");
				case EProduct.EditorSogouM:
					return GetInstallPath("SogouM.exe");
				case EProduct.EditorIE8:
					return GetInstallPath("IE8.exe");
				default:
					return string.Empty;
				}
			}
			catch (Exception ex)
			{
				Log.Print.Error("GetAppFullPath", ex);
				return string.Empty;
			}
		}

		/// <summary>
		/// Reads InstallPath under the HKLM subkey named by the first argument; the value must
		/// contain a backslash after its first character. Without a second argument it returns the
		/// value if that file exists. Otherwise it swaps the file name for the second argument in
		/// the same folder: C:\Apps\SM\SMSandbox.exe with Sm.plg gives C:\Apps\SM\Sm.plg.
		/// </summary>
		private static string GetInstallPath(string aLocalAppPath, string aLocalPlgWebPath = "")
		{
			object myRegValue = GetMyRegValue("SOFTWARE\\360Soft\\AppStoreInstall\\" + aLocalAppPath, "InstallPath");
			if (myRegValue == null)
			{
				return string.Empty;
			}
			string text = myRegValue.ToString();
			if (string.IsNullOrEmpty(text) || text.IndexOf("\\") <= 0)
			{
				return string.Empty;
			}
			if (string.IsNullOrEmpty(aLocalPlgWebPath) && File.Exists(text))
			{
				return text;
			}
			// With an empty second argument, Path.Combine yields the bare folder, which
			// File.Exists rejects, so a missing executable ends in an empty string.
			string path = text.Substring(0, text.LastIndexOf("\\"));
			path = Path.Combine(path, aLocalPlgWebPath);
			if (File.Exists(path))
			{
				return path;
			}
			return string.Empty;
		}

		/// <summary>
		/// OpenSubKey with one argument opens the key read-only. A missing key or value gives null,
		/// and any exception is logged and also gives null.
		/// </summary>
		private static object GetMyRegValue(string path, string aRegName)
		{
			try
			{
				RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(path);
				if (registryKey == null)
				{
					return null;
				}
				return registryKey.GetValue(aRegName);
			}
			catch (Exception ex)
			{
				Log.Print.Error("GetMyRegValue", ex);
				return null;
			}
		}
	}
}
