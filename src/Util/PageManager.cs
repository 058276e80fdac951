/*
 * Keeps one shared registry of the app's pages and windows, reached through getInstance. Pages are
 * built lazily: initPage and changePage return the page already stored under an id, otherwise
 * GetNewInstance constructs it, keeps it in its typed field and records it in mapPage, so later
 * requests for that id reuse the same instance. Windows are registered separately by id through
 * AddWindow and looked up with GetWindow. The page id constants and the window id constants
 * overlap in value but key different dictionaries, so they never collide.
 */
using MahApps.Metro.Controls;
using LanleVio.page;
using System.Collections.Generic;
using System.Windows.Controls;

namespace LanleVio.Util
{
    /// <summary>
    /// Page ids handled below are 0 to 10, 15 to 17, 19 and 20; any other id matches no branch in
    /// GetNewInstance or GetExistPage.
    /// </summary>
    class PageManager
    {
        /// <summary>
        /// 设备信息页面  0
        /// </summary>
        public const int DEV_INFO = 0;
        /// <summary>
        /// 设备配置页面  2
        /// </summary>
        public const int DEV_CONFIG = 2;
        /// <summary>
        /// Dante路由  1
        /// </summary>
        public const int DANTE_ROUT = 1;
        /// <summary>
        /// 输入DSP  3
        /// </summary>
        public const int INPUT_DSP = 3;
        /// <summary>
        /// Matrix 4
        /// </summary>
        public const int MATRIX = 4;
        /// <summary>
        /// Ducker 5
        /// </summary>
        public const int DUCKER = 5;
        /// <summary>
        /// FBC 6
        /// </summary>
        public const int FBC = 6;
        /// <summary>
        /// 自动混音器   7
        /// </summary>
        public const int AUTOMIX = 7;
        /// <summary>
        /// 保存加载复制页面  8
        /// </summary>
        public const int SAVE_LOAD_COPY = 8;
        /// <summary>
        /// 系统信息页面   9
        /// </summary>
        public const int SYSTEM = 9;
        /// <summary>
        /// 增益页面 15
        /// </summary>
        public const int GAIN = 15;
        /// <summary>
        /// M800RM页面  16
        /// </summary>
        public const int M800_RM = 16;

        /// <summary>
        /// RC_200_1000
        /// </summary>
        public const int RC_200_1000 = 17;
        /// <summary>
        /// RCT_800
        /// </summary>
        public const int RCT_800 = 19;

        /// <summary>
        /// IO_822   20
        /// </summary>
        public const int IO_822 = 20;

        /// <summary>
        /// SubPage   10
        /// </summary>
        public const int SUB = 10;


        /// <summary>
        /// 窗体 first
        /// </summary>
        public const int FIRST = 0;
        /// <summary>
        /// Alias of FIRST, so registering under either name fills the same windows entry, and a
        /// second AddWindow under the other name throws.
        /// </summary>
        public const int FIRST_CONFIG_WINDOW = FIRST;
        /// <summary>
        /// 窗体main
        /// </summary>
        public const int MAIN = 1;
        /// <summary>
        /// 窗体 PSW
        /// </summary>
        public const int PWD = 2;
        /// <summary>
        /// Windows keyed by FIRST, MAIN or PWD, filled only through AddWindow and emptied by
        /// clearWindow.
        /// </summary>
        public Dictionary<int, MetroWindow> windows;
        /// <summary>
        /// 存储加载页面
        /// </summary>
        public Dictionary<int, Page> mapPage;

        /// <summary>
        /// 第一个窗口
        /// </summary>
        public FirstWindow firstWindow;
        /// <summary>
        /// 主窗口
        /// </summary>
        public MainWindow mainWindow;
        /// <summary>
        /// 密码窗口
        /// </summary>
        public PasswordWindow passwordWindow;


        /// <summary>
        /// 混音界面
        /// </summary>
        public AutoMixerPageI mixerPage;
        /// <summary>
        /// dante路由页面
        /// </summary>
        public DanteRoutPage danteRoutPage;
        /// <summary>
        /// 设备配置页面
        /// </summary>
        public DeviceConfigPage deviceConfigPage;
        /// <summary>
        /// 设备信息页面
        /// </summary>
        public DeviceInfoPage deviceInfoPage;
        /// <summary>
        /// DSP输入处理页面
        /// </summary>
        public DspPage dspPage;
        /// <summary>
        /// [ducker 页面。
        /// </summary>
        public DuckerPage duckerPage;
        /// <summary>
        /// FBC 页面。
        /// </summary>
        public FbcPage fbcPage;
        /// <summary>
        /// 增益 页面。
        /// </summary>
        public GainPage gainPage;

        /// <summary>
        /// matrix 页面。
        /// </summary>
        public MatrixPage matrixPage;
        /// <summary>
        /// 保存加载缓存页面。
        /// </summary>
        public SaveLoadCopyPage saveLoadCopyPage;
        /// <summary>
        /// 系统信息 页面。
        /// </summary>
        public SystemPage systemPage;

        /// <summary>
        /// M800RM页面
        /// </summary>
        public M800RMPage m800RMPage;
       /// <summary>
       ///  RcPage
       /// </summary>
        public RcPage rcPage;
        /// <summary>
        /// RctPage
        /// </summary>
        public RctPage rct800Page;

        /// <summary>
        /// IO_822
        /// </summary>
        public IO822Page io822Page;
        /// <summary>
        /// SubPage
        /// </summary>
        public SubPage subPage;

        /// <summary>
        /// 单实例的实体。
        /// </summary>
        static PageManager manager;

        /// <summary>
        /// 页面位置
        /// </summary>
        public int pagePos;
        /// <summary>
        /// 构造函数。
        /// </summary>
        PageManager()
        {
            // Both dictionaries exist from construction on, so lookups before anything is added
            // simply miss instead of failing on null.
            windows = new Dictionary<int, MetroWindow>();
            mapPage = new Dictionary<int, Page>();
        }
        /// <summary>
        /// 获取单实例实体。
        /// </summary>
        /// <returns></returns>
        public static PageManager getInstance()
        {
            // Created on the first call; every later call returns the same instance, so all
            // callers share the pages, windows and pagePos held here.
            if (manager == null)
            {
                manager = new PageManager();
            }
            return manager;
        }

        /// <summary>
        /// 预加载页面
        /// </summary>
        public void init()
        {
            // Going through initPage registers the DSP page in mapPage, so a later
            // changePage(INPUT_DSP) returns this same instance.
            dspPage = (DspPage)initPage(INPUT_DSP);
            // Unlike the DSP page, this GainPage is not added to mapPage, so the first
            // changePage(GAIN) builds another GainPage through GetNewInstance and replaces this
            // field with it.
            gainPage = new GainPage();
        }

        /// <summary>
        /// 如果页面不存在则加入
        /// </summary>
        /// <param name="page"></param>
        public Page initPage(int page)
        {
            // Same lookup as changePage: a stored id returns the existing page, any other id is
            // built and stored once.
            if (mapPage.ContainsKey(page))
            {
                return GetExistPage(page);
            }else
            {
                return GetNewInstance(page);
            }

        }

        /// <summary>
        ///  如果存在则直接返回
        /// </summary>
        /// <param name="page"></param>
        /// <returns></returns>
        public Page changePage(int page)
        {
            // Checking the key first keeps GetNewInstance from running twice for one id, since its
            // mapPage.Add throws ArgumentException on a duplicate key. Example: changePage(MATRIX)
            // builds and stores a MatrixPage the first time and returns that same object on every
            // later call.
            if (mapPage.ContainsKey(page))
            {
                return GetExistPage(page);
            }
            else
            {
                return GetNewInstance(page);

            }
        }

        /// <summary>
        /// Always constructs a new page, even if one exists, so callers should reach it through
        /// initPage or changePage, which check mapPage first.
        /// </summary>
        public Page GetNewInstance(int page)
        {
            // Stays null when the id matches none of the branches below, and that null is what
            // gets stored and returned.
            Page ret = null;
            if (page == DEV_INFO)
            {
                deviceInfoPage = new DeviceInfoPage();
                ret = deviceInfoPage;
            }
            else if (page == DEV_CONFIG)
            {
                deviceConfigPage = new DeviceConfigPage();
                ret = deviceConfigPage;
            }
            else if (page == DANTE_ROUT)
            {
                danteRoutPage = new DanteRoutPage();
                ret = danteRoutPage;
            }
            else if (page == INPUT_DSP)
            {
                dspPage = new DspPage();
                ret = dspPage;
            }
            else if (page == MATRIX)
            {
                matrixPage = new MatrixPage();
                ret = matrixPage;
            }
            else if (page == DUCKER)
            {
                duckerPage = new DuckerPage();
                ret = duckerPage;
            }
            else if (page == FBC)
            {
                fbcPage = new FbcPage();
                ret = fbcPage;
            }
            else if (page == AUTOMIX)
            {
                mixerPage = new AutoMixerPageI();
                ret = mixerPage;
            }
            else if (page == SAVE_LOAD_COPY)
            {
                saveLoadCopyPage = new SaveLoadCopyPage();
                ret = saveLoadCopyPage;
            }
            else if (page == SYSTEM)
            {
                systemPage = new SystemPage();
                ret = systemPage;
            }else if(page == GAIN)
            {
                gainPage = new GainPage();
                ret = gainPage;
            }else if(page == M800_RM)
            {
                m800RMPage = new M800RMPage();
                ret = m800RMPage;
            }else if(page == RC_200_1000)
            {
                rcPage = new RcPage();
                ret = rcPage;
            }else if(page == RCT_800)
            {
                rct800Page = new RctPage();
                ret = rct800Page;
            }else if(page == IO_822)
            {
                io822Page = new IO822Page();
                ret = io822Page;
            }else if(page == SUB)
            {
                subPage = new SubPage();
                ret = subPage;
            }
            // The page is kept both in its typed field and here, so GetExistPage, which reads the
            // fields, and mapPage point at the same object until a field is reassigned elsewhere,
            // as init does with gainPage.
            mapPage.Add(page, ret);
            return ret;
        }

      /// <summary>
      /// Reads the typed field for the id rather than mapPage; callers reach it only once mapPage
      /// holds that id, so GetNewInstance has already set the field.
      /// </summary>
      public Page GetExistPage(int page)
        {         if (page == DEV_INFO)
                return   deviceInfoPage;
            else if (page == DEV_CONFIG)
                return deviceConfigPage;
            else if (page == DANTE_ROUT)
                return  danteRoutPage;
            else if (page == INPUT_DSP)
                return   dspPage;
            else if (page == MATRIX)
                return   matrixPage;
            else if (page == DUCKER)
                return   duckerPage;
            else if (page == FBC)
                return   fbcPage;
            else if (page == AUTOMIX)
                return   mixerPage;
            else if (page == SAVE_LOAD_COPY)
                return   saveLoadCopyPage;
            else if (page == SYSTEM)
                return   systemPage;
            else if (page == GAIN)
                return   gainPage;
            else if (page == M800_RM)
                return    m800RMPage;
            else if(page == RC_200_1000)
                return    rcPage;
            else if(page == RCT_800)
                return    rct800Page;
            else if(page == IO_822)
                return  io822Page;
            else if(page == SUB)
                return subPage;
            // Any id without a branch, such as 12, falls back to the DSP page.
            return dspPage;
        }

      public MetroWindow GetWindow(int window)
        {      
            // Throws KeyNotFoundException if no window was added under this id, so AddWindow must
            // run first.
            return windows[window];
        }


      public void AddWindow(int type ,MetroWindow window)
      {
          // Dictionary.Add throws ArgumentException if the id is already taken; call clearWindow
          // before registering a window again under the same id.
          windows.Add(type, window);
      }

      public void clearWindow()
      {
          // Only the registry is emptied; the window objects and the firstWindow, mainWindow and
          // passwordWindow fields are left as they are.
          windows.Clear();
      }
    }
}
