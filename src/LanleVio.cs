/*
 * Provides four pieces of the app's user interface. SubNameWindow edits a device, channel or zone
 * name. SubPasswordWindow changes a device password. App blocks a second running instance.
 * FirstWindow picks a network interface and a connection mode before it opens the main window.
 * Both sub windows take the device from DeviceManager.curSubDevice and store the pending value on
 * it or in the manager's name arrays. They then post a message with CommonUtil.sendMsgWithoutData
 * to a page named by string, and close. Their init runs initData before initWidget because the
 * widget setup reads the device that initData fetched.
 */
using Lib.Controls.MyControls;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace LanleVio {
	public partial class SubNameWindow : MahApps.Metro.Controls.MetroWindow, System.Windows.Markup.IComponentConnector {

		/// <summary>
		/// FreshTitleShow compares type with the literals 0 and 1, so every value other than DEV or
		/// CH, not just ZONE, gets the zone titles.
		/// </summary>
		public const int DEV = 0;

		public const int CH = 1;

		public const int ZONE = 2;

		/// <summary>
		/// The parameterless constructor leaves this at 0, which opens the window in device-name
		/// mode.
		/// </summary>
		public int type;

		/// <summary>
		/// These are CheckText's results and ShowMsgHint's flags; they are numbered differently
		/// from the same-named codes in SubPasswordWindow.
		/// </summary>
		public const int EMPTY = 0;

		public const int WARN = 1;

		public const int CORRECT = 2;

		private LanleVio.Util.DeviceManager devManager;

		private LanleVio.bean.ChannelManager chManager;

		private LanleVio.Util.Connect connect;

		private LanleVio.Util.Command command;

		private LanleVio.bean.Device device;

		public string STR_DEV = "Change Device Name Window";

		public string STR_CH = "Change Channel Name Window";

		public string STR_ZONE = "Change Zone Name Window";

		public string STR_CUR_DEV = "Current Device is : ";

		public string STR_CUR_CH = "Current Channel is : ";

		public string STR_CUR_ZONE = "Current Zone is : ";

		public SubNameWindow() {
			InitializeComponent();
			init();
		}

		/// <summary>
		/// type is assigned before init so FreshTitleShow and initWidget already see the chosen
		/// mode.
		/// </summary>
		public SubNameWindow(int type) {
			this.type = type;
			InitializeComponent();
			init();
		}

		public void init() {
			initData();
			initWidget();
			FreshTitleShow();
		}

		public void initData() {
			chManager = LanleVio.bean.ChannelManager.getInstance();
			connect = LanleVio.Util.Connect.getInstance();
			command = LanleVio.Util.Command.getInstance();
			devManager = LanleVio.Util.DeviceManager.getInstance();
			// The device is captured once here, so a later change to curSubDevice does not reach
			// an open window.
			device = devManager.curSubDevice;
		}

		public void FreshTitleShow() {
			if (type == 0) {
				base.Title = STR_DEV;
				tb_cur_title.Text = STR_CUR_DEV;
			}
			else if (type == 1) {
				base.Title = STR_CH;
				tb_cur_title.Text = STR_CUR_CH;
			}
			else {
				base.Title = STR_ZONE;
				tb_cur_title.Text = STR_CUR_ZONE;
			}
		}

		/// <summary>
		/// Shows the current name. With a null device, or an AppId that matches no branch,
		/// tb_cur_value keeps its XAML text. RIO_200_ID always shows the device name, whatever the
		/// type. The other models use tempChPos or tempZonePos, which must be valid indexes into
		/// their arrays.
		/// </summary>
		public void initWidget() {
			if (device != null) {
				if (device.AppId == LanleVio.Util.DeviceManager.RIO_200_ID)
					tb_cur_value.Text = device.DeviceName;
				else if (device.AppId == LanleVio.Util.DeviceManager.RVA_200_ID || device.AppId == LanleVio.Util.DeviceManager.RVC1000_ID) {
					if (type == 0) {
						tb_cur_value.Text = device.DeviceName;
					}
					else {
						tb_cur_value.Text = devManager.strChNames[devManager.tempChPos];
					}
				}
				else if (device.AppId == LanleVio.Util.DeviceManager.RVC100D_ID) {
					if (type == 0) {
						tb_cur_value.Text = device.DeviceName;
					}
					else {
						tb_cur_value.Text = devManager.strChNames[devManager.tempChPos];
					}
				}
				else if (device.AppId == LanleVio.Util.DeviceManager.RPM200_ID) {
					if (type == 0) {
						tb_cur_value.Text = device.DeviceName;
					}
					else {
						tb_cur_value.Text = device.RmZoneNames[device.tempZonePos];
					}
				}

			}
		}

		/// <summary>
		/// A Tag of 0 confirms and any other number closes. Convert.ToInt16 turns a null Tag into
		/// 0, so a button without a Tag also confirms.
		/// </summary>
		private void Btn_Click(object sender, System.Windows.RoutedEventArgs e) {
			System.Windows.Controls.Button button = sender as System.Windows.Controls.Button;
			int tag = System.Convert.ToInt16(button.Tag);
			if (tag == 0) {
				IdentitySend();
			}
			else {
				this.Close();
			}

		}

		private void MetroWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {
			if (e.Key == System.Windows.Input.Key.Return) {
				IdentitySend();
			}
		}

		/// <summary>
		/// Runs only after CheckText returns CORRECT. It writes the text into the same place
		/// initWidget read from, then posts to the page for that AppId. Each page gets its own
		/// argument layout, so the calls differ per branch. On a failed check the hint is shown and
		/// the window stays open for another try.
		/// </summary>
		public void IdentitySend() {
			int result = CheckText(tbName.Text);
			if (result == CORRECT) {
				string i = "";
				if (device.AppId == LanleVio.Util.DeviceManager.RIO_200_ID) {
					i = "IO822Page";
					device.TempDevName = tbName.Text;
					LanleVio.Util.CommonUtil.sendMsgWithoutData(i, LanleVio.Common.MY_WM_COPY, (int)LanleVio.Util.CopyFormat.DEVICEINFOPAGE_GET_FINISH, device.AppId);
				}
				else if (device.AppId == LanleVio.Util.DeviceManager.RVA_200_ID || device.AppId == LanleVio.Util.DeviceManager.RVC1000_ID) {
					i = "RcPage";
					if (type == 0) {
						device.TempDevName = tbName.Text;
					}
					else {
						devManager.strChNames[devManager.tempChPos] = tbName.Text;
					}
					LanleVio.Util.CommonUtil.sendMsgWithoutData(i, 601, type, device.AppId);
				}
				else if (device.AppId == LanleVio.Util.DeviceManager.RVC100D_ID) {
					i = "RctPage";
					if (type == 0) {
						device.TempDevName = tbName.Text;
					}
					else {
						devManager.strChNames[devManager.tempChPos] = tbName.Text;
					}
					LanleVio.Util.CommonUtil.sendMsgWithoutData(i, LanleVio.Common.MY_WM_COPY, 581, type);
				}
				else if (device.AppId == LanleVio.Util.DeviceManager.RPM200_ID) {
					i = "M800RMPage";
					if (type == 0) {
						device.TempDevName = tbName.Text;
					}
					else {
						device.RmZoneNames[device.tempZonePos] = tbName.Text;
					}
					LanleVio.Util.CommonUtil.sendMsgWithoutData(i, LanleVio.Common.MY_WM_COPY, LanleVio.Util.ConstString.CMD_WND_LOAD_EDIT_NAME, type);
				}
				// Closing happens for every AppId, including one that matched no branch; in that
				// case nothing was stored or posted.
				this.Close();
			}
			else {
				ShowMsgHint(result);
			}
		}

		/// <summary>
		/// Judges tbName.Text directly. Example: "" gives 0 (EMPTY), text that isAscII accepts
		/// gives 2 (CORRECT), and anything else gives 1 (WARN).
		/// </summary>
		public int CheckText(string text) {
			if (string.IsNullOrEmpty(tbName.Text)) {
				return 0;
			}
			else if (LanleVio.Util.CommonUtil.isInAscII(tbName.Text)) {
				return 2;
			}
			else
				return 1;
		}

		private void MetroWindow_KeyDown_1(object sender, System.Windows.Input.KeyEventArgs e) {

		}

		private void MetroWindow_Closed(object sender, System.EventArgs e) {

		}

		/// <summary>
		/// Accepts 1 to 16 letters, digits or hyphens. "Zone-1" matches, while "Zone 1" (space) and
		/// any 17-character name fail.
		/// </summary>
		public bool isInCharterOrNum(string name) {
			return System.Text.RegularExpressions.Regex.IsMatch(name, "^[a-zA-Z\\d-]{1,16}$");
		}

		/// <summary>
		/// A flag outside 0–2 leaves the message empty, so a blank box is shown.
		/// </summary>
		public void ShowMsgHint(int flag) {
			string message = "";
			if (flag == 0)
				message = "Save name is not empty";
			else if (flag == 1)
				message = "Name can only contains ASCII (Keyboard Character)";
			else if (flag == 2)
				message = "Name change success !";
			System.Windows.MessageBox.Show(message);
		}
	}


	public partial class SubPasswordWindow : MahApps.Metro.Controls.MetroWindow, System.Windows.Markup.IComponentConnector {

		public const int DEF_PWD = 8088;

		/// <summary>
		/// Codes returned by PwdRule.CheckPwd through checkPwdText and shown by ShowMsgHint.
		/// </summary>
		public const int PWD_ERR = 0;

		public const int EMPTY = 1;

		public const int WARN = 2;

		public const int CORRECT = 3;

		public const int NOT_SAME = 4;

		public const int LOCK = 1;

		public const int UNLOCK = 0;

		public int appID;

		public int devID;

		public LanleVio.bean.Device device;

		/// <summary>
		/// onKeyDown_Click uses each box's Tag as its index here, so this order (current, new,
		/// confirm) must match the Tags set in XAML.
		/// </summary>
		public System.Collections.Generic.List<System.Windows.Controls.PasswordBox> pwdLists;

		private LanleVio.Util.DeviceManager devManager;

		private LanleVio.bean.ChannelManager chManager;

		private LanleVio.Util.Connect connect;

		private LanleVio.Util.Command command;

		public SubPasswordWindow() {
			InitializeComponent();
			init();
			// Hooked after init, so pwdLists exists before any key press reaches the handler.
			this.KeyDown += new System.Windows.Input.KeyEventHandler(onKeyDown_Click);
		}

		/// <summary>
		/// Return moves down the list. Example: in a box tagged 0 it focuses newPwd, and in the box
		/// tagged 2 (Count 3, so 2 is not below 2) it submits. Other keys, or focus outside a
		/// PasswordBox, do nothing here.
		/// </summary>
		private void onKeyDown_Click(object sender, System.Windows.Input.KeyEventArgs e) {
			System.Windows.FrameworkElement focused = (System.Windows.FrameworkElement)System.Windows.Input.Keyboard.FocusedElement;
			if (focused is System.Windows.Controls.PasswordBox) {
				System.Windows.Controls.PasswordBox passwordBox = focused as System.Windows.Controls.PasswordBox;
				int pos = System.Convert.ToInt16(passwordBox.Tag);
				if (e.Key == System.Windows.Input.Key.Return) {
					if (pos < pwdLists.Count - 1) {
						getNextFocus(pos);
					}
					else {
						IdentitySend();
					}
				}
			}
		}

		public void init() {
			initData();
			initWidget();
		}

		public void initData() {
			chManager = LanleVio.bean.ChannelManager.getInstance();
			connect = LanleVio.Util.Connect.getInstance();
			command = LanleVio.Util.Command.getInstance();
			devManager = LanleVio.Util.DeviceManager.getInstance();
			// Built after InitializeComponent so the three boxes are already created.
			pwdLists = new System.Collections.Generic.List<System.Windows.Controls.PasswordBox>();
			pwdLists.Add(curPwd);
			pwdLists.Add(newPwd);
			pwdLists.Add(confirmPwd);
			device = devManager.curSubDevice;
		}

		public void initWidget() {
			curPwd.Focus();
		}

		private void MetroWindow_Closed(object sender, System.EventArgs e) {
			this.Close();
		}

		private void Ed_PasswordChanged(object sender, System.Windows.RoutedEventArgs e) {

		}

		private void Et_KeyDown(object sender, System.Windows.Input.KeyEventArgs e) {

		}

		private void Btn_Click(object sender, System.Windows.RoutedEventArgs e) {
			System.Windows.Controls.Button button = sender as System.Windows.Controls.Button;
			int tag = System.Convert.ToInt16(button.Tag);
			if (tag == 0) {
				IdentitySend();
			}
			else {
				this.Close();
			}

		}

		/// <summary>
		/// The new password goes into device.tempPassword before the post, so the receiving page
		/// can read it. For an AppId outside the three handled models, only the success hint is
		/// shown and nothing is posted. The value is still stored and the window still closes.
		/// </summary>
		public void IdentitySend() {
			int result = checkPwdText();
			if (result == CORRECT) {
				device.tempPassword = newPwd.Password;
				if (device.AppId == LanleVio.Util.DeviceManager.RVA_200_ID || device.AppId == LanleVio.Util.DeviceManager.RVC1000_ID)
					LanleVio.Util.CommonUtil.sendMsgWithoutData("RcPage", LanleVio.Common.MY_WM_COPY, 103, 0);
				else if (device.AppId == LanleVio.Util.DeviceManager.RVC100D_ID) {
					LanleVio.Util.CommonUtil.sendMsgWithoutData("RctPage", LanleVio.Common.MY_WM_COPY, 103, 0);
				}
				else if (device.AppId == LanleVio.Util.DeviceManager.RPM200_ID) {
					LanleVio.Util.CommonUtil.sendMsgWithoutData("M800RMPage", LanleVio.Common.MY_WM_COPY, LanleVio.Util.ConstString.CMD_WND_BTN_PWD_M800PRE, 0);
				}
				else {
					ShowMsgHint(result);
				}
				this.Close();
			}
			else {
				ShowMsgHint(result);
			}

		}



		/// <summary>
		/// Callers must keep pos + 1 below pwdLists.Count; onKeyDown_Click checks this before
		/// calling.
		/// </summary>
		public void getNextFocus(int pos) {
			pwdLists[pos + 1].Focus();
		}

		public int checkPwdText() {
			// The rule itself lives in PwdRule, which the matrix PasswordWindow shares.
			return LanleVio.Util.PwdRule.CheckPwd(curPwd.Password, newPwd.Password, confirmPwd.Password, device.password, devManager.superPwd);
		}

		public bool isInCharterOrNum(string pwd) {
			return LanleVio.Util.PwdRule.IsInCharterOrNum(pwd);
		}

		/// <summary>
		/// Flags follow the codes above; 3 is the success text, and an unknown flag shows an empty
		/// box.
		/// </summary>
		public void ShowMsgHint(int flag) {
			string message = "";
			if (flag == 0)
				message = "Password Error , Please check";
			else if (flag == 1)
				message = "Password Setting is Not Empty";
			else if (flag == 2)
				message = "Password must be 4 characters (1-9,a-z,A-Z) without space";
			else if (flag == 4)
				message = "New Password and Confirm Password is not the same";
			else if (flag == 3)
				message = "New Password setting success !";
			System.Windows.MessageBox.Show(message);
		}
	}


	public partial class App : System.Windows.Application {

		/// <summary>
		/// Kept in a field so the named mutex stays referenced for the life of the app.
		/// </summary>
		private System.Threading.Mutex mutex;

		/// <summary>
		/// The mutex is requested as initially owned under a fixed name. createdNew is false when
		/// another process already holds that name, and this instance then shows a notice and shuts
		/// down.
		/// </summary>
		protected override void OnStartup(System.Windows.StartupEventArgs e) {
			base.OnStartup(e);
			string mutexName = "LanleVio";
			bool createdNew = false;
			mutex = new System.Threading.Mutex(true, mutexName, out createdNew);
			if (!createdNew) {
				System.Windows.MessageBox.Show("App is already running!");
				Shutdown();
			}
		}
	}


	public partial class FirstWindow : MahApps.Metro.Controls.MetroWindow, System.Windows.Markup.IComponentConnector {

		/// <summary>
		/// Set by Radio_Click from the radio's Tag; it stays 0 until a radio is clicked.
		/// </summary>
		public int radioPos;

		private MultiNetworkInterfaceLib.MultiNetwork multiNetwork;

		private System.Collections.ObjectModel.ObservableCollection<MultiNetworkInterfaceLib.InterfaceModel> InterfaceModels;

		private MainWindow mainWindow;

		private LanleVio.bean.ChannelManager chManager;

		private LanleVio.Util.DeviceManager devManager;

		private LanleVio.Util.PageManager pageManager;

		/// <summary>
		/// -1 means no mode has been applied yet, so the first FreshSelectMode always applies one.
		/// </summary>
		public int lastPos = -1;

		public FirstWindow() {
			InitializeComponent();
			init();
		}

		public void init() {
			initData();
			initEvent();
		}

		public void initData() {
			chManager = LanleVio.bean.ChannelManager.getInstance();
			devManager = LanleVio.Util.DeviceManager.getInstance();
			pageManager = LanleVio.Util.PageManager.getInstance();
			multiNetwork = new MultiNetworkInterfaceLib.MultiNetwork();
			InterfaceModels = new System.Collections.ObjectModel.ObservableCollection<MultiNetworkInterfaceLib.InterfaceModel>();
			// Subscribed before FirstWindow_Loaded starts the first search, so its result is not
			// missed.
			multiNetwork.OnStopNetworkInterface += new MultiNetworkInterfaceLib.MultiNetwork.StopNetworkInterface(MultiNetwork_OnStopNetworkInterface);
			// Registered under key 0; ShowMainPage looks the main window up under key 1.
			pageManager.AddWindow(0, this);
		}

		/// <summary>
		/// Rebuilds the list from each search result and always appends a "None" entry last.
		/// Setting SelectedIndex 0 selects the first found interface, or "None" when the search
		/// found none. The SelectionChanged that follows updates localIp.
		/// </summary>
		private void MultiNetwork_OnStopNetworkInterface(System.Collections.Generic.List<MultiNetworkInterfaceLib.InterfaceModel> interfaceModels) {
			InterfaceModels.Clear();
			foreach (MultiNetworkInterfaceLib.InterfaceModel item in interfaceModels) {

				InterfaceModels.Add(item);
			}
			InterfaceModels.Add(new MultiNetworkInterfaceLib.InterfaceModel() { Address = "", Name = "None" });
			NETCombobox.ItemsSource = InterfaceModels;
			NETCombobox.SelectedIndex = 0;
		}

		public void initEvent() {
			this.Loaded += new System.Windows.RoutedEventHandler(FirstWindow_Loaded);
			this.KeyDown += new System.Windows.Input.KeyEventHandler(Enter_KeyDownEvent);
		}

		/// <summary>
		/// Return does the same as the Enter button: apply the chosen mode, then open the main
		/// page.
		/// </summary>
		private void Enter_KeyDownEvent(object sender, System.Windows.Input.KeyEventArgs e) {
			if (e.Key == System.Windows.Input.Key.Return) {
				FreshSelectMode(radioPos);
				ShowMainPage();
			}
		}

		private void FirstWindow_Loaded(object sender, System.Windows.RoutedEventArgs e) {
			multiNetwork.SearchNetwork();
		}

		private void MetroWindow_Closed(object sender, System.EventArgs e) {
			// Ends the whole process, not just this window.
			System.Environment.Exit(0);
		}

		private void Refresh_Click(object sender, System.Windows.RoutedEventArgs e) {
			multiNetwork.SearchNetwork();
		}

		/// <summary>
		/// A null selection, as can occur while ItemsSource is replaced, is ignored, so localIp
		/// keeps its last value.
		/// </summary>
		private void NETCombobox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
			MultiNetworkInterfaceLib.InterfaceModel selected;
			if ((selected = NETCombobox.SelectedItem as MultiNetworkInterfaceLib.InterfaceModel) != null) {
				NetworkName.Text = selected.Name;
				NetworkAdress.Text = selected.Address;
				devManager.localIp = selected.Address;
			}
		}

		private void Enter_click(object sender, System.Windows.RoutedEventArgs e) {
			FreshSelectMode(radioPos);
			ShowMainPage();
		}

		/// <summary>
		/// ShowDialog blocks until the main window closes, while this window stays hidden. An
		/// existing key-1 window is reused. If building or showing it throws, the stack trace is
		/// logged and this window stays hidden.
		/// </summary>
		public void ShowMainPage() {
			this.Hide();
			if (pageManager.windows.ContainsKey(1)) {
				mainWindow = (MainWindow)pageManager.windows[1];
				mainWindow.ShowDialog();
			}
			else {
				try {
					mainWindow = new MainWindow();
					mainWindow.ShowDialog();
				}
				catch (System.Exception e) {
					LanleVio.ConsoleUtil.Log(e.StackTrace.ToString());
				}
			}
		}

		/// <summary>
		/// Radio positions map to modes: 0 to 0, 1 to 1, both 2 and 3 to 2, and any other position
		/// to 0.
		/// </summary>
		public int GetMode(int pos) {
			if (pos == 0)
				return 0;
			else if (pos == 1)
				return 1;
			else if (pos == 2 || pos == 3)
				return 2;
			else
				return 0;
		}

		/// <summary>
		/// Example: Enter with pos 2 first sets lastPos 2, mode 2 and IsDante false, then sends the
		/// switch. Enter again with 2 returns early. Then 3 sets mode 2 with IsDante true and sends
		/// the switch again.
		/// </summary>
		public void FreshSelectMode(int pos) {
			if (lastPos == -1) {
				lastPos = pos;
			}
			else {
				if (lastPos == pos)
					return;
				lastPos = pos;
			}
			LanleVio.bean.Conn.mode = GetMode(pos);
			CheckModeParam(pos);
			SendSwichMode();
		}

		/// <summary>
		/// change is only ever set to true here. IsDante is true only for position 3, which
		/// separates it from position 2 sharing mode 2.
		/// </summary>
		public void CheckModeParam(int pos) {
			if (pos == 0)
				LanleVio.bean.Conn.change = true;
			if (pos == 2)
				LanleVio.bean.Conn.IsDante = false;
			else if (pos == 3)
				LanleVio.bean.Conn.IsDante = true;
			else
				LanleVio.bean.Conn.IsDante = false;
		}

		private void Radio_Click(object sender, System.Windows.RoutedEventArgs e) {
			System.Windows.Controls.RadioButton radio = sender as System.Windows.Controls.RadioButton;
			radioPos = System.Convert.ToInt16(radio.Tag);
		}

		/// <summary>
		/// Local device data is cleared before the pages are told to close their connection and
		/// refresh.
		/// </summary>
		public void SendSwichMode() {
			ClearConnectData();
			LanleVio.Util.CommonUtil.sendMsgWithoutData("MainWindow", LanleVio.Common.MY_WM_COPY, LanleVio.Common.CLOSE_TCP_FROM_ADDDEVICEWINDOW, 0);
			LanleVio.Util.CommonUtil.sendMsgWithoutData("DeviceInfoPage", LanleVio.Common.MY_WM_COPY, 583, 0);
			LanleVio.Util.CommonUtil.sendMsgWithoutData("DeviceConfigPage", LanleVio.Common.MY_WM_COPY, 583, 0);
		}

		/// <summary>
		/// After ClearAll, the current position is reset to -1, and curDevice is taken from
		/// GetMainDev with that same -1.
		/// </summary>
		public void ClearConnectData() {
			devManager.ClearAll();
			devManager.curDevPos = -1;
			devManager.curDevice = devManager.GetMainDev(-1);

		}

		private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {

		}

		private void ComboBox_LoadUnloadSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {

		}
	}
}
