/*
 * Holds the product model names for three brands and the firmware messages shown for each device
 * type. logo picks the brand, the Get*Name methods map a brand to one model name, and the *_Sur
 * strings embed the name for the current logo. VersionSupport maps a device id to its firmware
 * requirement message and VersionHint formats the version the device reported.
 */
namespace LanleVio.Util
{
    class StringUtil
    {

        public static int MELDARIA = 1;
        public static int BRIDEFEN = 2;
        public static int FOX = 3;
        /// <summary>
        /// Read once while the static fields below are initialised; assigning a different value
        /// later does not rebuild the *_Sur strings.
        /// </summary>
        public static int logo = MELDARIA;


        public static string MELDARIA_A8 = "M-8080D";
        public static string BRIDEFEN_A8 = "DZ-MATRIX";
        public static string FOX_A8 = "MPX-4088";

        public static string MELDARIA_RPM200 = "M-800RM";
        public static string BRIDEFEN_RPM200 = "DZ-MICDESK";
        public static string FOX_RPM200 = "MPX-400MIC";

        public static string MELDARIA_RVA200 = "M-802RC";
        public static string BRIDEFEN_RVA200 = "DZ-CTL2OUT";
        public static string FOX_RVA200 = "MPX-430VS";

        public static string MELDARIA_RVC1000 = "M-800RC";
        public static string BRIDEFEN_RVC1000 = "DZ-CTL";
        public static string FOX_RVC1000 = "MPX-420V";

        public static string MELDARIA_RC100D = "M-800RCT";
        public static string BRIDEFEN_RC100D = "DZ-PAD";
        public static string FOX_RC100D = "MPX-460P";

        public static string MELDARIA_RIO = "M-822IO";
        public static string BRIDEFEN_RIO = "DZ-BOX22";
        public static string FOX_RIO = "MPX-410ES";

        /// <summary>
        /// Device ids that VersionSupport recognises; Extend_ID has no message of its own and gets
        /// the generic fallback.
        /// </summary>
        public static int A8_ID = 6;
        public static int RPM200_ID = 8;
        public static int RVC1000_ID = 9;
        public static int RVA_200_ID = 10;
        public static int RIO_200_ID = 11;
        public static int RVC100D_ID = 33;
        public static int Extend_ID = 34;


        public static string Ver_Hint = "( Current version is ";
        public static string A8_Sur = "App can control the Matrix-System version is v6.0 or above, please update the firmware first !";
        /// <summary>
        /// Built once when the class is first used, with the model name for the current logo. For
        /// example, logo = BRIDEFEN gives "DZ-CTL2OUT".
        /// </summary>
        public static string Rva200_Sur = "App can control the " + GetRva200Name(logo) + " version is v2.9 or above, please update the firmware first !";
        /// <summary>
        /// Static initialisers run in textual order, so the model-name fields above must stay
        /// declared before these strings; moved below, they would still be null and the name would
        /// drop out, leaving "App can control the  version ...".
        /// </summary>
        public static string Rvc1000_Sur = "App can control the " + GetRvc1000Name(logo) + " version is v2.9 or above, please update the firmware first !";
        public static string Rio_Sur = "App can control the " + GetRioName(logo) + " version is v2.0 or above, please update the firmware first !";
        public static string Rpm200_Sur = "App can control the " + GetRpm200Name(logo) + " version is v5.1 or above, please update the firmware first !";
        public static string Rvc100D_Sur = "App can control the " + GetRC100DName(logo) + " version is v5.7 or above, please update the firmware first !";




        public static string VersionHint(int appId,string version)
        {
            // Null or empty becomes "discorrect", so the hint is never left blank. Example:
            // version "5.1" gives "( Current version is 5.1 )".
            if (string.IsNullOrEmpty(version))
                version = "discorrect";
            return Ver_Hint + version+ " )";
        }


        public static string VersionSupport(int appId)
        {
            // A8_Sur names no model, so it is the same for every logo; each other id returns its
            // prebuilt string, for example RPM200_ID (8) gives Rpm200_Sur containing "M-800RM"
            // under the MELDARIA logo.
            if (appId == A8_ID)
                return A8_Sur;
            else if(appId == RVA_200_ID)
                return  Rva200_Sur;
            else if(appId == RVC1000_ID)
                return  Rvc1000_Sur;
            else if (appId == RIO_200_ID)
                return Rio_Sur;
            else if (appId == RPM200_ID)
                return Rpm200_Sur;
            else if (appId == RVC100D_ID)
                return Rvc100D_Sur;
            else
                return "App can not control the version for this machine, please update the latest firmware first !";
        }

        /// <summary>
        /// Any logo value other than 1, 2 or 3 falls back to the MELDARIA model name, and the same
        /// holds for the getters below.
        /// </summary>
        public static string GetRpm200Name(int logo)
        {
            if (logo == MELDARIA)
               return MELDARIA_RPM200;
            else if (logo == BRIDEFEN)
                return  BRIDEFEN_RPM200;
            else if (logo == FOX)
                return FOX_RPM200;
            else
                return MELDARIA_RPM200;
        }

        /// <summary>
        /// The parameter shadows the static logo field, so these getters match on the value passed
        /// and can return another brand's name than the current one.
        /// </summary>
        public static string GetRva200Name(int logo)
        {
            if (logo == MELDARIA)
                return MELDARIA_RVA200;
            else if (logo == BRIDEFEN)
                return BRIDEFEN_RVA200;
            else if (logo == FOX)
                return FOX_RVA200;
            else
                return MELDARIA_RVA200;
        }

        public static string GetRvc1000Name(int logo)
        {
            if (logo == MELDARIA)
                return  MELDARIA_RVC1000;
            else if (logo == BRIDEFEN)
                return  BRIDEFEN_RVC1000;
            else if (logo == FOX)
                return FOX_RVC1000;
            else
                return MELDARIA_RVC1000;
        }


        public static string GetRioName(int logo)
        {
            if (logo == MELDARIA)
                return MELDARIA_RIO;
            else if (logo == BRIDEFEN)
                return BRIDEFEN_RIO;
            else if (logo == FOX)
                return FOX_RIO;
            else
                return MELDARIA_RIO;
        }

        public static string GetRC100DName(int logo)
        {
            if (logo == MELDARIA)
                return MELDARIA_RC100D;
            else if (logo == BRIDEFEN)
                return BRIDEFEN_RC100D;
            else if (logo == FOX)
                return FOX_RC100D;
            else
                return MELDARIA_RC100D;
        }

    }
}
