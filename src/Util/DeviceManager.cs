/*
 * Keeps the shared state for one control session: the selected brand and what is derived from it,
 * the discovered main-unit addresses, the per-address lists of connected units, and flags and
 * buffers used during preset import, export and save. A single lazily created instance from
 * getInstance is meant to be used everywhere; devMap maps a main unit's address to the units
 * reached through it, and most lookups below search it or listMainDev by AppId and DeviceId. The
 * constructor creates every collection, then InitParam derives names and passwords from logo.
 * Device images are chosen from the brand and the unit's application id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using LanleVio.bean;
namespace LanleVio.Util
{
    /// <summary>
    /// Holds shared session state behind a private constructor, so code outside the class can only
    /// reach it through getInstance.
    /// </summary>
    public class DeviceManager
    {
        /// <summary>
        /// Per-brand passwords, public, static and writable; InitParam copies the one matching logo
        /// into superPwd and superSubPwd, so a later change here only reaches those fields after
        /// InitParam runs again.
        /// </summary>
        public static String MELDARIA_SUPER_PWD = "<MELDARIA_SUPER_PWD>";
        public static String BRIDEFEN_SUPER_PWD = "<BRIDEFEN_SUPER_PWD>";
        public static String FOX_SUPER_PWD = "<FOX_SUPER_PWD>";
        public static String FOX_SUB_SUPER_PWD = "<FOX_SUB_SUPER_PWD>";

        /// <summary>
        /// Per-brand Dante names, read only through getLogoDanName.
        /// </summary>
        public static String MELDARIA_DAN_NAME = "M-8080D";
        public static String BRIDEFEN_DAN_NAME = "DZ-DANTE1616";
        public static String FOX_DAN_NAME = "M-8080D";

        /// <summary>
        /// Per-brand model names, read only through getLogoDevName.
        /// </summary>
        public static String MELDARIA_DEV_NAME = "M-8080D";
        public static String BRIDEFEN_DEV_NAME = "DZ-MATRIX";
        public static String FOX_DEV_NAME = "MPX-4088";

        /// <summary>
        /// The brand selector compared against MELDARIA, BRIDEFEN and FOX. InitParam and
        /// GetDeviceImg read it, so changing it needs InitParam to run again before the derived
        /// names and passwords follow.
        /// </summary>
        public int logo = DeviceManager.MELDARIA;
        /// <summary>
        /// Brand codes compared against logo by InitParam's helpers and GetDeviceImg; any other
        /// value gets the MELDARIA names and passwords but the A8_IMG image.
        /// </summary>
        public static int MELDARIA = 1;
        public static int BRIDEFEN = 2;
        public static int FOX = 3;

        /// <summary>
        /// Both names are overwritten by InitParam from logo, so setting them directly lasts only
        /// until the next InitParam.
        /// </summary>
        public String devName;
        public String danteName;
        public String version = "v2.0.0";
        public int enterPage;

        public String sysFixLast = " System Control Editor ";

        /// <summary>
        /// curDevice must be set before SaveDev2DevMap, which reads its Ip; demoDevice is created
        /// in the constructor and is what GetMainDev returns for position -1.
        /// </summary>
        public Device curDevice, curSubDevice, demoDevice;
        public Device preSelDev, loadDev;
  
        private static DeviceManager devManager;

        /// <summary>
        /// Host parts added by AddIpAddress, with no duplicates and never the localIp value.
        /// </summary>
        public List<string> ipLists;
        //主裝置
        public ObservableCollection<Device> listMainDev;
        public ObservableCollection<Device> routDevList;
        public List<Device> tempListDev;
        public List<Device> tempListDevMap;
        public List<Device> loadListDev;

        //副裝置
        public Dictionary<string, ObservableCollection<Device>> devMap;
        /// <summary>
        /// Keyed by the same address strings as devMap; ClearDevExtendMapFromIp empties one entry
        /// and ClearExtendDevice empties all.
        /// </summary>
        public Dictionary<string, ObservableCollection<Device>> extendDevMap;
        /// <summary>
        /// One byte list per address, created empty by AddMapByte; GetMapByte returns null for an
        /// address that was never added.
        /// </summary>
        public Dictionary<string, List<byte>> mapFastByte;
        /// <summary>
        /// Maps a MAC string to an address; AddMapTcpDante keeps the first address seen for a MAC.
        /// </summary>
        public Dictionary<string, string> mapTcpDante;
        
        public static int MAX_A8_VERSION = 60;

        /// <summary>
        /// Application ids that GetDeviceImg compares; Extend_ID and A12_ID have no branch there,
        /// so those units get A8_IMG.
        /// </summary>
        public static int A8_ID = 6;
        public static int RPM200_ID = 8;
        public static int RVC1000_ID = 9;
        public static int RVA_200_ID = 10;
        public static int RIO_200_ID = 11;
        public static int RVC100D_ID = 33;
        public static int Extend_ID = 34;
        public static int A12_ID = 58;
        /// <summary>
        /// Missed acknowledgements after which a unit counts as offline.
        /// </summary>
        public static int OFFLINE_COUNT = 4;
        /// <summary>
        /// No unit selected.
        /// </summary>
        public static int INIT_POSITION = -1;

        public string[] MELDARIA_MENU = new string[] { "M-8080D", "M-800RM", "M-822IO", "M-802RC", "M-800RC", "M-800RCT" };
        public string[] FOX_MENU = new string[] { "MPX-4088", "MPX-400MIC", "MPX-410ES", "MPX-430VS", "MPX-420V", "MPX-460P" };
        public string[] HI_MUSIC_MENU = new string[] { "DZ-MATRIX", "DZ-MICDESK", "DZ-BOX22", "DZ-CTL2OUT", "DZ-CTL", "DZ-PAD" };

        /// <summary>
        /// Default names for 24 channels, 12 inputs then 12 outputs; InitParam copies them by index
        /// into strChNames, so this array must have at least as many entries as strChNames.
        /// </summary>
        public string[] STR_CH = new string[] { "IN01", "IN02", "IN03", "IN04", "IN05", "IN06", "IN07", "IN08", "IN09",
            "IN10", "IN11", "IN12", "OUT01", "OUT02", "OUT03", "OUT04", "OUT05", "OUT06", "OUT07", "OUT08", "OUT09", "OUT10", "OUT11", "OUT12" };

        /// <summary>
        /// File names passed to CommonUtil.getImageFromStream by GetDeviceImg; the brand-prefixed
        /// ones are only used when logo is BRIDEFEN or FOX.
        /// </summary>
        public static string A8_IMG = "A8.png";
        public static string RVA_200_IMG = "RVA200.png";
        public static string RPM_200_IMG = "RPM200.png";
        public static string RVC1000_IMG = "RVC1000.png";
        public static string RIO200_IMG = "RIO200.png";
        public static string RVC100D_IMG = "RVC100D.png";
        public static String HITMUSIC_RVA200_IMG = "bridefen_rva200.png";
        public static String HITMUSIC_RVC1000_IMG = "bridefen_rvc1000.png";
        public static String HITMUSIC_RVC100D_IMG = "bridefen_rvc100d.png";
        public static String HITMUSIC_RIO200_IMG = "bridefen_rio.png";
        public static String FOX_RVA200_IMG = "fox_rvc1000.png";
        public static String FOX_RVC1000_IMG = "fox_rvc1000.png";
        public static String FOX_RVC100D_IMG = "fox_rc100d.png";
        public static String FOX_RIO200_IMG = "fox_rio.png";

        public string[] IMGS = new string[] { RVA_200_IMG, RIO200_IMG, RPM_200_IMG, RVC1000_IMG, RVC100D_IMG };
        //測試測試
        public string[] TEST_DEV_NAMES = new string[] { "M-802RC", "M-822IO", "M-800RM", "M-800RC", "M-800RCT" };
        
        public int ackCount;
        public int meterCount;

        /// <summary>
        /// Both positions start at INIT_POSITION; with curDevPos still at -1, GetMainDev and
        /// resetA8MeterFlag work on demoDevice instead of a listed unit.
        /// </summary>
        public int curDevPos = -1;
        public int gridPos = -1;
        public bool subNameFlag, tempRefresh, isSaveAll, isLoadALL;
        /// <summary>
        /// AddIpAddress compares each source's host part with this value and drops a match, so the
        /// local machine is never listed as a main unit.
        /// </summary>
        public string localIp = "127.0.0.1";
        public byte[] tempPassword;
        public int tempLock;
        public int tempChPos;
        public int tempZonePos;
        public int resendTotal;

        public int[] ExpBuffer = new int[102825];
        public string tempName = "";

        public int[] tempRecallEmgData = new int[384];
        public int[] tempRecallOneEmgData = new int[192];
        public int emgSavePos = -1;

        public int impPos;
        public SaveStatus saveStatus;

        public List<AllPresetBean> allPreLists;

        /// <summary>
        /// One flag per import or export slot; ClearImpStatus and ClearExpStatus set all 25 back to
        /// false.
        /// </summary>
        public bool[] impStatus = new bool[25];
        public bool[] expStatus = new bool[25];

        public bool mainVerLock;

        public int impLock;
        public int emgFlag;

        public bool emgLoadFlag, emgSaveFlag;

        /// <summary>
        /// Each of the 24 byte slots stays null until assigned elsewhere; strChNames is filled with
        /// defaults by InitParam.
        /// </summary>
        public byte[][] chNames = new byte[24][];
        public string[] strChNames = new string[24];

        /// <summary>
        /// These initial values are replaced in the constructor, because InitParam rederives both
        /// from logo.
        /// </summary>
        public string superPwd = "<MELDARIA_SUPER_PWD>";
        public string superSubPwd = "<FOX_SUB_SUPER_PWD>";

        /// <summary>
        /// Field initializers run before this body, so logo is already MELDARIA and STR_CH is
        /// filled when InitParam is reached at the end.
        /// </summary>
        private DeviceManager()
        {
            loadListDev = new List<Device>();
            ipLists = new List<string>();
            devMap = new Dictionary<string, ObservableCollection<Device>>();
            extendDevMap = new Dictionary<string, ObservableCollection<Device>>();
            mapFastByte = new Dictionary<string, List<byte>>();
            mapTcpDante = new Dictionary<string, string>();
            listMainDev = new ObservableCollection<Device>();
            routDevList = new ObservableCollection<Device>();
            tempListDev = new List<Device>();
            tempListDevMap = new List<Device>();
            demoDevice = new Device();
            saveStatus = new SaveStatus();
            allPreLists = new List<AllPresetBean>();
            
            // Runs after every collection exists so that nothing it triggers meets a null
            // collection.
            InitParam();
        }

        /// <summary>
        /// Also resets all 24 strChNames to the STR_CH defaults, which discards any renamed
        /// channels. For example, with logo set to FOX, devName becomes FOX_DEV_NAME, superPwd
        /// becomes FOX_SUPER_PWD and superSubPwd becomes FOX_SUB_SUPER_PWD.
        /// </summary>
        public void InitParam()
        {
            for (int i = 0; i < strChNames.Length; i++)
            { 
                strChNames[i] = STR_CH[i];//默认设置24通道名称
            }
            danteName = getLogoDanName(logo);
            devName =  getLogoDevName(logo);

            superPwd = getLogoSuperPwd(logo);
            superSubPwd = getLogoSuperSubPwd(logo);
        }

        /// <summary>
        /// Any unknown logo value falls back to the MELDARIA password.
        /// </summary>
        public string getLogoSuperPwd(int logo)
        {
            if (logo == MELDARIA)
            {
                return MELDARIA_SUPER_PWD;
            }
            else if (logo == BRIDEFEN)
            {
                return BRIDEFEN_SUPER_PWD;
            }
            else if (logo == FOX)
            {
                return FOX_SUPER_PWD;
            }
            return MELDARIA_SUPER_PWD;
        }

        /// <summary>
        /// Only FOX has a separate sub-device password. MELDARIA and BRIDEFEN get the same value as
        /// their main password, and unknown values fall back to MELDARIA.
        /// </summary>
        public string getLogoSuperSubPwd(int logo)
        {
            if (logo == MELDARIA)
            {
                return MELDARIA_SUPER_PWD;
            }
            else if (logo == BRIDEFEN)
            {
                return BRIDEFEN_SUPER_PWD;
            }
            else if (logo == FOX)
            {
                return FOX_SUB_SUPER_PWD;
            }
            return MELDARIA_SUPER_PWD;
        }

        /// <summary>
        /// Unknown logo values fall back to the MELDARIA model name. getLogoDanName below does the
        /// same for the Dante name.
        /// </summary>
        public string getLogoDevName(int logo)
        {
            if (logo == MELDARIA)
                return MELDARIA_DEV_NAME;
            else if (logo == BRIDEFEN)
                return BRIDEFEN_DEV_NAME;
            else if (logo == FOX)
                return FOX_DEV_NAME;
            else
                return MELDARIA_DEV_NAME;
        }

        public string getLogoDanName(int logo)
        {
            if (logo == MELDARIA)
                return MELDARIA_DAN_NAME;
            else if (logo == BRIDEFEN)
                return BRIDEFEN_DAN_NAME;
            else if (logo == FOX)
                return FOX_DAN_NAME;
            else
                return MELDARIA_DAN_NAME;
        }

        public void ClearImpStatus()
        {
            for (int i = 0; i < impStatus.Length; i++)
            {
                impStatus[i] = false;
            }
        }

        public void ClearExpStatus()
        {
            for (int i = 0; i < expStatus.Length; i++)
            {
                expStatus[i] = false;
            }
        }

        /// <summary>
        /// Once empty, GetDevFromAllSave returns null and ResetAllSaveLoadDevice changes nothing.
        /// </summary>
        public void ClearAllPre()
        {
            allPreLists.Clear();
        }

        /// <summary>
        /// Creates the instance on the first call and returns that same object on every later call;
        /// no lock is taken around the null check.
        /// </summary>
        public static DeviceManager getInstance()
        {
            if (devManager == null)
            {
                devManager = new DeviceManager();
            }
            return devManager;
        }

        /// <summary>
        /// Keeps only the text before the first colon, so a source of the form host:port is stored
        /// as host. An empty source or one made only of colons splits to an empty array and adds
        /// nothing.
        /// </summary>
        public void AddIpAddress(String srcIp)
        {
            String[] ips = srcIp.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
            if (ips != null && ips.Length > 0)
            {
                String ip = ips[0];
                if (!ip.Equals(localIp))
                {
                    if (ipLists.Count == 0)
                        ipLists.Add(ip);
                    else
                    {
                        // When no entry matches, the host is appended at the last index; the loop
                        // then visits that new entry, finds it equal and breaks, so the growing
                        // Count does not make it loop again.
                        for (int i = 0; i < ipLists.Count; i++)
                        {
                            if (ipLists[i].Equals(ip))
                            {
                                break;
                            }
                            else if (i == (ipLists.Count - 1))
                                ipLists.Add(ip);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException for an address already present, so a second call
        /// with the same address needs ClearSubDevice or ClearAll in between.
        /// </summary>
        public void AddSubDevices(String ip, ObservableCollection<Device> listDevice)
        {
            if (devMap != null)
            {
                devMap.Add(ip, listDevice);
            }
        }

        public void ClearMainIp()
        {
            ipLists.Clear();
        }

        public void ClearMainDevice()
        {
            listMainDev.Clear();
        }

        public void ClearExtendDevice()
        {
            extendDevMap.Clear();
        }

        public void ClearSubDevice()
        {
            devMap.Clear();
        }

        public void ClearFastMap()
        {
            mapFastByte.Clear();
        }

        public void CleaTcpDanteMap()
        {
            mapTcpDante.Clear();
        }

        /// <summary>
        /// Also uses Dictionary.Add, so adding the same address twice throws until ClearFastMap or
        /// ClearAll runs.
        /// </summary>
        public void AddMapByte(String ip)
        {
            mapFastByte.Add(ip, new List<byte>());
        }

        public void AddMapTcpDante(String mac, String ip)
        {
            if (!mapTcpDante.ContainsKey(mac))
                mapTcpDante.Add(mac, ip);
        }

        /// <summary>
        /// An unknown MAC yields a fixed string of dashes instead of null, so callers can show the
        /// result without a null check.
        /// </summary>
        public String GetMapTcpDante(String mac)
        {
            if (mapTcpDante.ContainsKey(mac))
                return mapTcpDante[mac];
            else
                return "------------";
        }

        public List<byte> GetMapByte(String ip)
        {
            if (mapFastByte.ContainsKey(ip))
                return mapFastByte[ip];
            else
                return null;
        }

        /// <summary>
        /// Empties these six collections only; loadListDev, routDevList, the temp lists,
        /// allPreLists and the current-device fields keep their contents.
        /// </summary>
        public void ClearAll()
        {
            ClearMainIp();
            ClearFastMap();
            ClearMainDevice();
            ClearSubDevice();
            ClearExtendDevice();
            CleaTcpDanteMap();
        }

        /// <summary>
        /// Removes every unit listed under this address except the one at index 0, and empties its
        /// extendDevMap entry; an address missing from either map is skipped for that map.
        /// </summary>
        public void ClearDevExtendMapFromIp(String ip)
        {
            if (devMap.ContainsKey(ip))
            {
                ObservableCollection<Device> devices = devMap[ip];
                // Walks from the end so that each RemoveAt never shifts an index still to be
                // visited.
                for (int i = devices.Count() - 1; i >= 0; i--)
                {
                    if (i != 0)
                    {//保留第一顆主DSP
                        devices.RemoveAt(i);
                    }
                }
            }

            if (extendDevMap.ContainsKey(ip))
            {
                extendDevMap[ip].Clear();
            }
        }

        /// <summary>
        /// A device counts as present only when DeviceId, AppId and Ip all match; the same ids
        /// under another Ip are added as a separate entry. An appended device is visited next by
        /// the loop, matches itself and breaks the loop.
        /// </summary>
        public void AddDev(ref ObservableCollection<Device> devList, Device device)
        {
            if (devList.Count == 0)
            {
                devList.Add(device);
            }
            else
            {
                for (int i = 0; i < devList.Count; i++)
                {
                    if (devList[i].DeviceId == device.DeviceId && devList[i].AppId == device.AppId)
                    {
                        if (devList[i].Ip.Equals(device.Ip))
                            break;
                        else if (i == (devList.Count - 1))
                        {
                            devList.Add(device);
                        }
                    }
                    else if (i == (devList.Count - 1))
                    {
                        devList.Add(device);
                    }
                }
            }
        }

        /// <summary>
        /// Compares DeviceId only. On an empty list it adds the device as a side effect and returns
        /// false; on a non-empty list it never adds anything.
        /// </summary>
        public bool IsExistDev(ObservableCollection<Device> devList, Device device)
        {
            bool exists = false;
            if (devList.Count == 0)
            {
                devList.Add(device);
            }
            else
            {
                for (int i = 0; i < devList.Count; i++)
                {
                    if (devList[i].DeviceId == device.DeviceId)
                    {
                        exists = true;
                        break;
                    }
                    else if (i == (devList.Count - 1))
                    {
                        exists = false;
                    }
                }
            }
            return exists;
        }

        /// <summary>
        /// Rebuilds the same collection in ascending DeviceId order, so anything bound to it sees a
        /// Clear followed by one Add per device. For example, ids 30, 10, 20 come back as 10, 20,
        /// 30.
        /// </summary>
        public void SortDev(DispatcherObject obj, ref ObservableCollection<Device> devList)
        {
            ObservableCollection<Device> devListObjcet = new ObservableCollection<Device>();
            List<int> listDevIDs = new List<int>();
            List<String> listDevIDToStr = new List<string>();
            for (int i = 0; i < devList.Count; i++)
            {
                devListObjcet.Add(devList[i]);
                listDevIDs.Add(devList[i].DeviceId);
            }

            listDevIDs.Sort();

            devList.Clear();


            for (int i = 0; i < listDevIDs.Count; i++)
            {
                for (int j = 0; j < devListObjcet.Count; j++)
                {
                    if (devListObjcet[j].DeviceId == listDevIDs[i])
                    {
                        devList.Add(devListObjcet[j]);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Each entry is the name followed by the id text, so a device named Mixer whose StrDevId
        /// is 3 gives "Mixer (ID:3)".
        /// </summary>
        public List<String> GetMainDevAndIDNames()
        {
            List<String> names = new List<string>();
            for (int i = 0; i < listMainDev.Count; i++)
            {
                names.Add(listMainDev[i].DeviceName + " (ID:" + listMainDev[i].StrDevId + ")");
            }
            return names;
        }

        /// <summary>
        /// Returns an empty string instead of throwing when pos is at or past the end of
        /// listMainDev.
        /// </summary>
        public String GetMainDevAndIDNames(int pos)
        {
            String name = "";
            if (listMainDev.Count > 0 && pos < listMainDev.Count())
            {
                name = listMainDev[pos].DeviceName + " (ID:" + listMainDev[pos].StrDevId + ")";
            }
            return name;
        }

        /// <summary>
        /// Builds the same "name (ID:id)" text from any list passed in, and returns an empty string
        /// when pos is at or past its end.
        /// </summary>
        public String GetMainDevAndIDNames(int pos, ObservableCollection<Device> listDev)
        {
            String name = "";
            if (listDev.Count() > 0 && pos < listDev.Count())
            {
                name = listDev[pos].DeviceName + " (ID:" + listDev[pos].StrDevId + ")";
            }
            return name;
        }

        /// <summary>
        /// Position -1, the INIT_POSITION value, returns demoDevice rather than null; a position at
        /// or past the end of listMainDev returns null.
        /// </summary>
        public Device GetMainDev(int pos)
        {
            List<String> names = new List<string>();
            if (pos == -1)
            {
                return demoDevice;
            }
            else if (listMainDev.Count > 0 && pos < listMainDev.Count)
                return listMainDev[pos];
            else
                return null;
        }

        /// <summary>
        /// Searches every devMap list in the dictionary's enumeration order and returns the first
        /// unit matching both ids, whatever its address; GetDevFromAll and GetLoadAllDevFromMap use
        /// the same rule.
        /// </summary>
        public Device GetDevFromAppID(int appId, int devId)
        {
            foreach (String key in devMap.Keys)
            {
                ObservableCollection<Device> listDev = devMap[key];
                for (int m = 0; m < listDev.Count(); m++)
                {
                    Device dev = listDev[m];
                    if ((dev.AppId == appId) && (dev.DeviceId == devId))
                        return dev;
                }
            }
            return null;
        }

        /// <summary>
        /// Requires a non-null ip because Equals is called on it; only listMainDev is searched, not
        /// devMap. GetMainDevFromID below applies the same three-way match.
        /// </summary>
        public Device GetMainDev(String ip, int appId, int devId)
        {
            for (int i = 0; i < listMainDev.Count; i++)
            {
                Device device = listMainDev[i];
                if (appId == listMainDev[i].AppId && devId == listMainDev[i].DeviceId && ip.Equals(listMainDev[i].Ip))
                {
                    return device;
                }
            }
            return null;
        }

        //測試開發假數據
        public void initTestDevice(int count)
        {
            // Gives the fake units DeviceIds 100, 200, 300 and so on; for example, count 3 appends
            // ids 100, 200 and 300 to listMainDev.
            for (int i = 0; i < count; i++)
            {
                Device device = new Device();
                device.DeviceId = ((i + 1) * 100);
                listMainDev.Add(device);
            }
        }

        public Device GetMainDevFromID(int appId, int devId, String ip)
        {
            for (int i = 0; i < listMainDev.Count; i++)
            {
                if (appId == listMainDev[i].AppId && devId == listMainDev[i].DeviceId && ip.Equals(listMainDev[i].Ip))
                {
                    return listMainDev[i];
                }
            }
            return null;
        }

        public Device GetDevFromAll(Device device)
        {
            foreach (String key in devMap.Keys)
            {
                ObservableCollection<Device> listDev = devMap[key];
                for (int m = 0; m < listDev.Count(); m++)
                {
                    Device dev = listDev[m];
                    if (dev.AppId == device.AppId && dev.DeviceId == device.DeviceId)
                        return dev;
                }
            }
            return null;
        }

        public Device GetLoadAllDevFromMap(int appID, int devID)
        {
            foreach (String key in devMap.Keys)
            {
                ObservableCollection<Device> listDev = devMap[key];
                for (int m = 0; m < listDev.Count(); m++)
                {
                    Device dev = listDev[m];
                    if ((dev.AppId == appID) && (dev.DeviceId == devID))
                        return dev;
                }
            }
            return null;
        }


        /// <summary>
        /// Copies IsLoad from outDev to every matching entry in every preset, so one unit listed in
        /// several presets gets the same value in all of them.
        /// </summary>
        public void ResetAllSaveLoadDevice(Device outDev)
        {
            for (int i = 0; i < allPreLists.Count; i++)
            {
                for (int j = 0; j < allPreLists[i].DevList.Count; j++)
                {
                    Device dev = allPreLists[i].DevList[j];
                    if (dev.AppId == outDev.AppId && dev.DeviceId == outDev.DeviceId)
                    {
                        dev.IsLoad = outDev.IsLoad;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps scanning after a match, so when several presets hold the same appId and devId, the
        /// entry from the last preset wins; null when there is none.
        /// </summary>
        public Device GetDevFromAllSave(int appId, int devId)
        {
            Device selDev = null;
            for (int i = 0; i < allPreLists.Count; i++)
            {
                for (int j = 0; j < allPreLists[i].DevList.Count; j++)
                {
                    Device dev = allPreLists[i].DevList[j];
                    if (dev.AppId == appId && dev.DeviceId == devId)
                    {
                        selDev = dev;
                    }
                }
            }
            return selDev;
        }

        /// <summary>
        /// Returns true as soon as any two main units share a DeviceId; an empty list or one with a
        /// single unit returns false. The break only leaves the inner loop, but the result stays
        /// true once set.
        /// </summary>
        public bool IdentyMainDevID()
        {
            bool duplicate = false;
            if (listMainDev.Count == 1)
                return duplicate;
            for (int i = 0; i < listMainDev.Count; i++)
            {
                Device device = listMainDev[i];
                for (int j = 0; j < listMainDev.Count; j++)
                {
                    Device other = listMainDev[j];
                    if (i == j)
                        continue;

                    if (device.DeviceId == other.DeviceId)
                    {
                        duplicate = true;
                        break;
                    }
                }
            }
            return duplicate;
        }

        public void resetA8MeterFlag(int flag)
        {
            // Reads curDevPos through the singleton field, not through this instance; at -1 the
            // flag is set on demoDevice.
            Device device = GetMainDev(devManager.curDevPos);
            if (device != null)
            {
                device.MeterFlag = flag;
            }
        }

        /// <summary>
        /// Needs curDevice to be set and its ip to be in devMap, or it throws. Only the entry of
        /// this device (appId and DeviceId) is replaced.
        /// </summary>
        public void SaveDev2DevMap(int appId, Device device)
        {
            String ip = curDevice.Ip;
            ObservableCollection<Device> devList = devMap[ip];
            for (int i = 0; i < devList.Count; i++)
            {
                if (appId == devList[i].AppId && device.DeviceId == devList[i].DeviceId)
                {
                    // Assigning by index keeps the unit's position in the collection, and
                    // ObservableCollection reports it as a replace rather than a remove and add.
                    devList[i] = device;
                }
            }
        }


        /// <summary>
        /// Starts from A8_IMG, so an unknown appId, or a logo that is none of the three brands,
        /// gets that image. The brand is read from the singleton's logo, not from this instance.
        /// </summary>
        public BitmapImage GetDeviceImg(int appId)
        {
            String imgUri = A8_IMG;
            if (devManager.logo == MELDARIA)
            {
                if (appId == A8_ID)
                {
                    imgUri = A8_IMG;
                }
                else if (appId == RVA_200_ID)
                {
                    imgUri = RVA_200_IMG;
                }
                else if (appId == RPM200_ID)
                {
                    imgUri = RPM_200_IMG;
                }
                else if (appId == RVC1000_ID)
                {
                    imgUri = RVA_200_IMG;
                }
                else if (appId == RIO_200_ID)
                {
                    imgUri = RIO200_IMG;
                }
                else if (appId == RVC100D_ID)
                {
                    imgUri = RVC100D_IMG;
                }
            }
            else if (devManager.logo == BRIDEFEN)
            {
                if (appId == A8_ID)
                {
                    imgUri = A8_IMG;
                }
                else if (appId == RVA_200_ID)
                {
                    imgUri = HITMUSIC_RVA200_IMG;
                }
                else if (appId == RPM200_ID)
                {
                    imgUri = RPM_200_IMG;
                }
                else if (appId == RVC1000_ID)
                {
                    imgUri = HITMUSIC_RVC1000_IMG;
                }
                else if (appId == RIO_200_ID)
                {
                    imgUri = HITMUSIC_RIO200_IMG;
                }
                else if (appId == RVC100D_ID)
                {
                    imgUri = HITMUSIC_RVC100D_IMG;
                }
            }
            else if (devManager.logo == FOX)
            {
                if (appId == A8_ID)
                {
                    imgUri = A8_IMG;
                }
                else if (appId == RVA_200_ID)
                {
                    imgUri = FOX_RVA200_IMG;
                }
                else if (appId == RPM200_ID)
                {
                    imgUri = RPM_200_IMG;
                }
                else if (appId == RVC1000_ID)
                {
                    imgUri = FOX_RVC1000_IMG;
                }
                else if (appId == RIO_200_ID)
                {
                    imgUri = FOX_RIO200_IMG;
                }
                else if (appId == RVC100D_ID)
                {
                    imgUri = FOX_RVC100D_IMG;
                }
            }
            // Only the file name chosen above is passed on; how it becomes a BitmapImage is up to
            // CommonUtil.
            return CommonUtil.getImageFromStream(imgUri);
        }
    }
}
