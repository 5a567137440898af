/*
 * Reads CodeMeter licences for a firm code and turns them into product items, access checks and
 * expiry warnings. Public entry points map a server type or enum to raw firm and product codes,
 * turn an optional release-date string into a DateTime, and pass it to static helpers that open
 * CodeMeter sessions through one shared Api instance. Listing builds one WibuProductItem per box
 * entry, then opens further sessions on that item for its ticket id, its text and its validity.
 * Failed access checks are turned into localised messages from the Api's last error, so that
 * lookup has to follow the failed call directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using CodeMeter;

using GarviTor.Licensing.Localisation;

namespace GarviTor.Licensing.Utilities
{
    public class WibuLicensing
    {
        /// <summary>
        /// Every session, box listing, info query and last-error lookup in the class goes through
        /// this one static instance, so GetDisplayFriendlyLastError reports whatever call on it ran
        /// last.
        /// </summary>
        static CodeMeter.Api s_CodeMeterApi = new CodeMeter.Api();
        /// <summary>
        /// Used as the release date when the date string is empty or does not parse. It is also the
        /// starting value in the search for the latest expiry.
        /// </summary>
        static private readonly DateTime s_DefaultDateTime = new DateTime(2000, 1, 1);
        /// <summary>
        /// Parsing with this fixed culture reads release-date strings day before month, whatever
        /// the machine's own culture is.
        /// </summary>
        static private readonly CultureInfo s_Culture = System.Globalization.CultureInfo.CreateSpecificCulture("en-GB");
        const int s_WarnIfExpiryWithinThisManyDays = 14;

        /// <summary>
        /// Both option values are zero, so CmAccess2 and CmGetBoxContents2 are called with no
        /// option bits set.
        /// </summary>
        const CmAccessOption s_DefaultAccessOption = 0;
        const CmGetBoxContentsOption s_DefaultBoxContentsOption = 0;
        /// <summary>
        /// Every access request ORs this flag into Ctrl. The show-bad-entries flag below is added
        /// only by the box listing when all entries are asked for, and by the ticket and text
        /// lookups.
        /// </summary>
        const CmAccess.Option s_AccessCtrlUpdateOrder = (CmAccess.Option)0x100;
        const CmAccess.Option s_AccessCtrlShowBadEntries = (CmAccess.Option)0x10000;
        /// <summary>
        /// These four values drive the entry-data parsing in GetProductTicketId and
        /// GetProductItemText.
        /// </summary>
        const CmGetInfoOption s_GetInfoEntryData = (CmGetInfoOption)4;
        const UInt32 s_ProductCodeInfoReference = 250;
        const GlobalEntryOption s_EntryOptionUsageData = (GlobalEntryOption)64;
        const GlobalEntryOption s_EntryOptionProductItemText = (GlobalEntryOption)1024;
        /// <summary>
        /// CodeMeter error codes that GetDisplayFriendlyLastError maps to specific messages. Any
        /// other code falls through to the generic message with the Api's own error text.
        /// </summary>
        const int s_ErrorLicenceExpired = 35;
        const int s_ErrorReleaseNotPermitted = 78;
        const int s_ErrorNoAccess = 200;

        /// <summary>
        /// The firm code picks which licences are queried. The ServerTypes overloads choose
        /// Universal for Hub and Garvitor for every other server type.
        /// </summary>
        public enum FirmCode : uint
        {
            Universal = 6000010,
            Garvitor = 6001550
        }

        /// <summary>
        /// Values are raw CodeMeter product codes. Because Enum.IsDefined is the test for a known
        /// code, the range start and end markers and Invalid count as defined too. Zero is rejected
        /// separately by the callers.
        /// </summary>
        public enum Product : uint
        {
            Invalid = 0,

            // Hub
            Nrrslam_Hub = 8000,
            Colouriser_Hub = 8001,
            DatasetMerger_Hub = 8002,
            AdjustToControl_Hub = 8003,
            Floorplan_Hub = 8004,
            Revo360ImageMatcher_Pano_Hub = 8005,
            ZebBpImageAligner_Locate_Hub = 8006,
            ZebBpImageAligner_Discovery_Hub = 8007,
            /// <summary>
            /// Alias members share a value with an earlier member. Casting a code therefore gives
            /// one value, and ToString may return either name.
            /// </summary>
            ZEB_INFINITY_HUB_UBUNTU_SOFTWARE = Revo360ImageMatcher_Pano_Hub,

            // Hub minor packs
            Product_Hub_Range_Start = 8019,
            Product_Hub_Internal = 8020,
            Product_Hub_EndUser = 8021,
            Product_Hub_Edu = 8022,
            Product_Hub_Dealer = 8023,
            Product_Hub_Rental = 8024,
            Product_Hub_Range_End = 8040,

            // Hub containers
            Container_Hub_Base = 8041,
            Container_Hub_Addons = 8042,

            // Connect
            Nrrslam_Connect = 9000,
            Colouriser_Connect = 9001,
            DatasetMerger_Connect = 9002,
            AdjustToControl_Connect = 9003,
            Floorplan_Connect = 9004,
            AdjustToControl2_Connect = 9100,
            ControlPointRegistration_Connect = 9101,
            DataCleaning_Connect = 9102,
            FilteringTools_Connect = 9103,
            FloorfinderCs_Connect = 9104,
            GpsConversion_Connect = 9105,
            GsPhoneSync_Connect = 9106,
            Revo360ImageMatcher_StopAndGoSync_Connect = 9107,
            VerticalProfiler_Connect = 9108,
            VoxelChangeMap_Connect = 9109,
            ZebBpImageAligner_Locate_Connect = 9110,
            ZebBpImageAligner_Discovery_Connect = 9111,
            GsVision = 9112,
            IcpRegistration = 9113,
            FlashForOrbis = 9114,

            // Connect tools named by their tool-licence names (the same licence as the product above)
            AdjustToControl = AdjustToControl2_Connect,
            REFERENCE_CONTROL_REGISTRATION_TOOL = ControlPointRegistration_Connect,
            DataCleaningTool = DataCleaning_Connect,
            GarviTorFilterTool = FilteringTools_Connect,
            FloorFinderTool = FloorfinderCs_Connect,
            Gps_Conversion_Tool = GpsConversion_Connect,
            ZEB_CONNECT_SOFTWARE = Revo360ImageMatcher_StopAndGoSync_Connect,
            VP = VerticalProfiler_Connect,
            VoxelChangeMapTool = VoxelChangeMap_Connect,
            VISIONSTITCHER = GsVision,
            RigidCloudAlignerTool = IcpRegistration,
            GarviTorFlashTool = FlashForOrbis,
            GarviTor_ColouriseTool = Colouriser_Connect,

            // Connect tools with a licence of their own
            CloudSmootherTool = 9115,
            CloudThinning = 9116,
            ConnectProPlus = 9117,
            ConstellationMatchingTool = 9118,
            EdgeFilter = 9119,
            ExtractTargetsTool = 9120,
            ExtractUserEvents = 9121,
            GPS_Fusion = 9122,
            GarviTorPublicToolsWallVoxelFinder = 9123,
            GsRefHandler = 9124,
            ImagePoseFileCommandLine_ImagePoseFileCreator = 9125,
            InstaImageProcessor = 9126,
            NoiseFilterTool = 9127,
            NormalSpaceFilter = 9128,
            RadiusOutlierFilter = 9129,
            SORFilterSync = 9130,
            SceneRangeFilterTool = 9131,
            SceneStaticCloudTool = 9132,
            StaticPointFinderTool = 9133,
            TRANSFORM_FILE_DATA = 9134,
            TimeFilterTool = 9135,
            TransientFilterTool = 9136,
            VisionCalibratorTool = 9137,
            ZebStreamElevationFilter = 9138,
            e57 = 9139,
            eFarosceneVoxelUniformFilter = 9140,

            // Connect minor packs
            Product_Connect_Range_Start = 9199,
            Product_Connect_Internal = 9200,
            Product_Connect_Advanced = 9201,
            Product_Connect_Flyability_Support = 9220,
            Product_Connect_Flyability_Advanced = 9221,
            Product_Connect_Range_End = 9300,

            // Connect containers
            Container_Connect_Base = 9301,
            Container_Connect_Addons = 9302,

            // Draw
            // standard
            Product_Draw_Range_Start = 9499,
            DrawStart = 9500,
            DrawPlan = 9501,
            DrawBim = 9502,
            DrawMining = 9503,
            DrawPro = 9504,

            // floating
            DrawStart_Floating = 9520,
            DrawPlan_Floating = 9521,
            DrawBim_Floating = 9522,
            DrawMining_Floating = 9523,
            DrawPro_Floating = 9524,

            // dark
            DrawStart_Dark = 9540,
            DrawPlan_Dark = 9541,
            DrawBim_Dark = 9542,
            DrawMining_Dark = 9543,
            DrawPro_Dark = 9544,
            Product_Draw_Range_End = 9599,

            // Volumes
            Base_Functionality_Volumes = 9601,
            Full_Functionality_Volumes = 9602,

            // Volumes minor packs
            Product_Volumes_Range_Start = 9650,
            Product_Volumes_Dealer = 9651,
            Product_Volumes = 9652,
            Product_Volumes_Range_End = 9699,

            // SmartScan
            // SmartScan Live
            SmartScanLive_Base = 9700,
            SmartScanLive_Align = 9701,
            SmartScanLive_Align_VMT = 9702,

            // SmartScan Live minor packs
            Product_SmartScanLive_Range_Start = 9750,
            Product_SmartScanLive = 9751,
            Product_SmartScanLive_Range_End = 9799,

            // SmartScan Desktop
            SmartScanDesktop_Base = 9800,
            SmartScanDesktop_Align = 9801,

            // SmartScan Desktop minor packs
            Product_SmartScanDesktop_Range_Start = 9850,
            Product_SmartScanDesktop = 9851,
            Product_SmartScanDesktop_Range_End = 9899,

            SiteMonitorLive_Core = 9900,
            Product_SiteMonitorLive_Range_Start = 9950,
            Product_SiteMonitorLive_Shotcrete_Analysis = 9951,
            Product_SiteMonitorLive_Range_End = 9999,

            SiteMonitorLiveCC_Core = 10000,
            Product_SiteMonitorLiveCC__Range_Start = 10050,
            Product_SiteMonitorLiveCC_Control_centre = 10051,
            Product_SiteMonitorLiveCC__Range_End = 10099,

            ProcessMonitorLive_Core = 10100,
            Product_ProcessMonitorLive_Range_Start = 10150,
            Product_ProcessMonitorLive = 10151,
            Product_ProcessMonitorLive_Range_End = 10199,
        }

        /// <summary>
        /// One licence entry found on the box. The date fields are only meaningful together with
        /// their flags: IsPerpetual, HasMaintenanceStartDate and MaintenanceIsPerpetual are set
        /// from zero-second timestamps.
        /// </summary>
        public struct WibuProductItem
        {
            public string TicketId;
            public string Name;
            public Product ProductEnum;
            public UInt32 RawProductCode;
            public FirmCode ProductFirmCode;
            public DateTime ExpirationDateTime;
            public bool IsPerpetual;
            public DateTime MaintenanceStartDateTime;
            public bool HasMaintenanceStartDate;
            public DateTime MaintenanceEndDateTime;
            public bool MaintenanceIsPerpetual;
            /// <summary>
            /// Comes from a separate access attempt on this exact item and release date. With
            /// LicenceQueryType.All, listed items can therefore be invalid.
            /// </summary>
            public bool IsValid;
        }

        /// <summary>
        /// All adds the show-bad-entries flag to the box listing. ValidOnly leaves it off.
        /// </summary>
        public enum LicenceQueryType
        {
            ValidOnly,
            All
        }

        public static string GetExpirationWarningIfSoon(FirmCode firmCode, Product product, int numberOfDays = s_WarnIfExpiryWithinThisManyDays)
        {
            return GetExpirationWarningIfSoon((UInt32)firmCode, (UInt32)product, numberOfDays);
        }

        public static List<WibuProductItem> GetInstalledWibuProductItems(LicensingType.ServerTypes licenceType, LicenceQueryType queryType)
        {
            // The empty release date makes the helpers use s_DefaultDateTime.
            return GetInstalledWibuProductItems(licenceType, "", queryType);
        }

        public static List<WibuProductItem> GetInstalledWibuProductItems(LicensingType.ServerTypes licenceType, string binaryReleaseDate, LicenceQueryType queryType)
        {
            // Hub licences live under the Universal firm code. Every other server type uses the
            // Garvitor firm code.
            FirmCode firmCode = FirmCode.Garvitor;
            if (licenceType == LicensingType.ServerTypes.Hub)
            {
                firmCode = FirmCode.Universal;
            }

            return GetInstalledWibuProductItems(firmCode, binaryReleaseDate, queryType);
        }

        /// <summary>
        /// Uses the same server-type to firm-code mapping as GetInstalledWibuProductItems, so the
        /// two mappings must be changed together.
        /// </summary>
        public static bool CanAccessProduct(LicensingType.ServerTypes licenceType, Product product, string binaryReleaseDate, out string errorMessage)
        {
            FirmCode firmCode = FirmCode.Garvitor;
            if (licenceType == LicensingType.ServerTypes.Hub)
            {
                firmCode = FirmCode.Universal;
            }

            return CanAccessProduct(firmCode, product, binaryReleaseDate, out errorMessage);
        }

        public static bool CanAccessProduct(FirmCode firmCode, Product product, string binaryReleaseDate, out string errorMessage)
        {
            return CanAccessProductCode((UInt32)firmCode, (UInt32)product, binaryReleaseDate, out errorMessage);
        }

        /// <summary>
        /// The one caller passes a product code here despite the parameter name. Zero is rejected
        /// explicitly because Product.Invalid is zero and would otherwise pass Enum.IsDefined.
        /// </summary>
        static bool IsValidProductCode(UInt32 firmCode)
        {
            if (firmCode == default(UInt32) || firmCode == default(UInt32))
                return false;

            if (!Enum.IsDefined(typeof(Product), firmCode))
                return false;

            return true;
        }

        /// <summary>
        /// An empty or unparseable string does not fail the check. The access attempt still goes
        /// ahead, using s_DefaultDateTime as the release date.
        /// </summary>
        static bool CanAccessProductCode(UInt32 firmCode, UInt32 productCode, string binaryReleaseDate, out string errorMessage)
        {
            DateTime dateTime;
            if (string.IsNullOrEmpty(binaryReleaseDate) || !DateTime.TryParse(binaryReleaseDate, s_Culture, DateTimeStyles.None, out dateTime))
            {
                dateTime = s_DefaultDateTime;
            }

            return CanAccessProductCode(firmCode, productCode, dateTime, out errorMessage);
        }

        /// <summary>
        /// For each box entry with a defined, non-zero product code, it fills one item. That costs
        /// three more CmAccess2 sessions per entry: ticket id, item text and validity. Entries with
        /// unknown codes are dropped without notice.
        /// </summary>
        static List<WibuProductItem> GetInstalledWibuProductItems(FirmCode firmCode, string binaryReleaseDate, LicenceQueryType queryType)
        {
            DateTime dateTime;
            if (string.IsNullOrEmpty(binaryReleaseDate) || !DateTime.TryParse(binaryReleaseDate, s_Culture, DateTimeStyles.None, out dateTime))
            {
                dateTime = s_DefaultDateTime;
            }

            // With LicenceQueryType.All this list also holds entries that would fail access, which
            // is why IsValid is worked out per item below.
            List<CmBoxEntry2> entries = GetAllBoxEntries((UInt32) firmCode, queryType);

            List<WibuProductItem> products = new List<WibuProductItem>();

            foreach(var entry in entries)
            {
                WibuProductItem product = new WibuProductItem();

                product.ProductEnum = Product.Invalid;

                // Enum.IsDefined needs the boxed value to match the enum's uint underlying type,
                // which entry.ProductCode does.
                if (Enum.IsDefined(typeof (Product), entry.ProductCode))
                {
                    if (entry.ProductCode != default(UInt32))
                    {
                        product.ProductEnum = (Product)entry.ProductCode;
                        product.TicketId = GetProductTicketId(entry.FirmCode, entry.ProductCode, entry.ProductItemRef);
                        product.Name = GetProductItemText(entry.FirmCode, entry.ProductCode, entry.ProductItemRef);
                        product.RawProductCode = entry.ProductCode;
                        product.ProductFirmCode = (FirmCode) entry.FirmCode;

                        product.ExpirationDateTime = entry.ExpirationTime.GetDateTime();
                        // A zero timestamp is taken to mean no expiry, whatever GetDateTime
                        // returns for it.
                        product.IsPerpetual = entry.ExpirationTime.SecondsSince01_01_2000 == 0;

                        product.MaintenanceStartDateTime = entry.MaintenancePeriodStart.GetDateTime();
                        product.HasMaintenanceStartDate = (entry.MaintenancePeriodStart.SecondsSince01_01_2000 != 0);

                        product.MaintenanceEndDateTime = entry.MaintenancePeriodEnd.GetDateTime();
                        // A zero end timestamp marks maintenance with no end date.
                        product.MaintenanceIsPerpetual = entry.MaintenancePeriodEnd.SecondsSince01_01_2000 == 0;

                        product.IsValid = CanAccessSpecificProduct(entry.FirmCode, entry.ProductCode, entry.ProductItemRef, dateTime);

                        products.Add(product);
                    }
                }
            }

            return products;
        }

        /// <summary>
        /// Stops with the invalid-product message before CodeMeter is called if the code is not a
        /// defined, non-zero Product. Otherwise it asks for any licence item of the firm and
        /// product code with the given release date. A null session is the only failure signal and
        /// becomes a friendly message; a non-null one returns true.
        /// </summary>
        static bool CanAccessProductCode(UInt32 firmCode, UInt32 productCode, DateTime binaryReleaseDate, out string errorMessage)
        {
            errorMessage = "";

            if (!IsValidProductCode(productCode))
            {
                errorMessage = ErrorStrings.INVALID_LICENSING_PRODUCT_CODE;
                return false;
            }
            
            CmAccess2 accessDataStruct = new CmAccess2();
            accessDataStruct.FirmCode = firmCode;
            accessDataStruct.ProductCode = productCode;

            // Day, month and year each fit in UInt16, so these casts never truncate.
            accessDataStruct.ReleaseDate.Day   = (UInt16)binaryReleaseDate.Day;
            accessDataStruct.ReleaseDate.Month = (UInt16)binaryReleaseDate.Month;
            accessDataStruct.ReleaseDate.Year  = (UInt16)binaryReleaseDate.Year;

            accessDataStruct.Ctrl |= s_AccessCtrlUpdateOrder;

            HCMSysEntry session = s_CodeMeterApi.CmAccess2(s_DefaultAccessOption, accessDataStruct);

            if (session == null)
            {
                // Must run straight after the failed CmAccess2, before any other call on the
                // shared Api, or the last error would belong to a different call.
                errorMessage = GetDisplayFriendlyLastError();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Like CanAccessProductCode, but it also sets ProductItemReference. It therefore tests one
        /// specific licence item rather than any item with that product code, and gives no error
        /// text.
        /// </summary>
        static bool CanAccessSpecificProduct(UInt32 firmCode, UInt32 productCode, UInt32 productItemRef, DateTime binaryReleaseDate)
        {
            CmAccess2 accessDataStruct = new CmAccess2();
            accessDataStruct.FirmCode = firmCode;
            accessDataStruct.ProductCode = productCode;
            accessDataStruct.ProductItemReference = productItemRef;

            accessDataStruct.ReleaseDate.Day = (UInt16)binaryReleaseDate.Day;
            accessDataStruct.ReleaseDate.Month = (UInt16)binaryReleaseDate.Month;
            accessDataStruct.ReleaseDate.Year = (UInt16)binaryReleaseDate.Year;

            accessDataStruct.Ctrl |= s_AccessCtrlUpdateOrder;

            HCMSysEntry session = s_CodeMeterApi.CmAccess2(s_DefaultAccessOption, accessDataStruct);

            if (session == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Lists every entry for the firm, then keeps those whose product code matches exactly.
        /// Aliased enum names share one code, so they match the same entries.
        /// </summary>
        static List<CmBoxEntry2> GetAllBoxEntries(UInt32 firmCode, UInt32 productCode, LicenceQueryType queryType)
        {
            List<CmBoxEntry2> filtered = new List<CmBoxEntry2>();

            List<CmBoxEntry2> all = GetAllBoxEntries(firmCode, queryType);

            foreach (var entry in all)
            {
                if (entry.ProductCode == productCode)
                {
                    filtered.Add(entry);
                }
            }

            return filtered;
        }

        /// <summary>
        /// Opens a session that carries only the firm code and hands it to CmGetBoxContents2, whose
        /// entries are copied into a new list. The show-bad-entries flag decides whether failing
        /// entries appear.
        /// </summary>
        static List<CmBoxEntry2> GetAllBoxEntries(UInt32 firmCode, LicenceQueryType queryType)
        {
            CmAccess2 accessDataStruct = new CmAccess2();
            accessDataStruct.FirmCode = firmCode;

            accessDataStruct.Ctrl |= s_AccessCtrlUpdateOrder;

            if (queryType == LicenceQueryType.All)
            {
                accessDataStruct.Ctrl |= s_AccessCtrlShowBadEntries;
            }

            HCMSysEntry session = s_CodeMeterApi.CmAccess2(s_DefaultAccessOption, accessDataStruct);

            CmBoxInfo boxInfo = new CmBoxInfo();

            CmGetBoxContentsOption boxContentsOption = s_DefaultBoxContentsOption;

            List<CmBoxEntry2> entries = new List<CmBoxEntry2>();

            foreach (CmBoxEntry2 entry in s_CodeMeterApi.CmGetBoxContents2(session, boxContentsOption, firmCode, boxInfo))
            {
                entries.Add(entry);
            }

            return entries;
        }

        /// <summary>
        /// Returns true only when dateTime is no earlier than now and earlier than now plus
        /// numberOfDays, both in UTC. With the default 14 days, an expiry 10 days ahead gives true;
        /// 20 days ahead or one already passed gives false.
        /// </summary>
        static bool IsDateTimeWithinTheNextNDays(DateTime dateTime, int numberOfDays = s_WarnIfExpiryWithinThisManyDays)
        {
            DateTime today = DateTime.UtcNow;

            if (dateTime < today)
            {
                return false;
            }

            DateTime dateTimeCompare = DateTime.UtcNow.AddDays(numberOfDays);

            if (dateTimeCompare <= dateTime)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Takes the latest expiry among the valid entries for the product and warns only if that
        /// latest date falls inside the window. With entries expiring in 5 and 30 days the latest
        /// is 30, so no warning is given for 14 days. It returns an empty string when there are no
        /// valid entries or nothing is due.
        /// </summary>
        static string GetExpirationWarningIfSoon(UInt32 firmCode, UInt32 productCode, int numberOfDays)
        {
            List<CmBoxEntry2> entries = GetAllBoxEntries(firmCode, productCode, LicenceQueryType.ValidOnly);

            if (entries.Count <= 0)
            {
                return "";
            }

            // Starting from s_DefaultDateTime means any entry expiring later replaces it, and it
            // stays unchanged when none does.
            DateTime expiryDateTime = s_DefaultDateTime;

            foreach (var entry in entries)
            {
                DateTime entryExpiryDateTime = entry.ExpirationTime.GetDateTime();
                if (entryExpiryDateTime > expiryDateTime)
                {
                    expiryDateTime = entryExpiryDateTime;
                }
            }

            if (!IsDateTimeWithinTheNextNDays(expiryDateTime, numberOfDays))
            {
                return "";
            }

            return string.Format(ErrorStrings.LICENCE_DUE_TO_EXPIRE_ON, expiryDateTime.ToLongDateString());
        }

        /// <summary>
        /// Reads the last error code from the shared Api and maps the three known codes to fixed
        /// messages. Every other code becomes a formatted message holding CodeMeter's own error
        /// text.
        /// </summary>
        static string GetDisplayFriendlyLastError()
        {
            switch ((int)s_CodeMeterApi.CmGetLastErrorCode2())
            {
                case s_ErrorLicenceExpired:
                    return ErrorStrings.LICENCE_IS_EXPIRED;
                case s_ErrorReleaseNotPermitted:
                    return ErrorStrings.THIS_RELEASE_IS_NOT_PERMITTED_BY_THE_INSTALLED_LICENCE;
                case s_ErrorNoAccess:
                    return ErrorStrings.NO_VALID_LICENCE_FOUND;
                default:
                    return string.Format(ErrorStrings.LICENCE_CHECK_FAILED_BRACKET_REASON, s_CodeMeterApi.CmGetLastErrorText());
            }
        }

        /// <summary>
        /// Opens a session on one item with bad entries shown, so a ticket id can be read even for
        /// items that fail access. It returns the first entry-data record whose upper Ctrl half
        /// equals s_ProductCodeInfoReference and whose option is usage data, decoded as UTF-8. If
        /// there is no session or no such record, it returns an empty string.
        /// </summary>
        static string GetProductTicketId(UInt32 firmCode, UInt32 product, UInt16 productItemRef)
        {
            CmAccess2 accessDataStruct = new CmAccess2();
            accessDataStruct.FirmCode = firmCode;
            accessDataStruct.ProductCode = product;
            accessDataStruct.ProductItemReference = productItemRef;
            accessDataStruct.Ctrl |= s_AccessCtrlUpdateOrder;
            accessDataStruct.Ctrl |= s_AccessCtrlShowBadEntries;

            HCMSysEntry session = s_CodeMeterApi.CmAccess2(s_DefaultAccessOption, accessDataStruct);

            if (session == null)
            {
                return "";
            }

            CmEntryData[] entries = (CmEntryData[]) s_CodeMeterApi.CmGetInfo(session, s_GetInfoEntryData);

            foreach (var entry in entries)
            {
                // The shift drops the lower 16 bits, so only the upper half of Ctrl is compared.
                // Any Ctrl whose upper half is 250 matches, whatever its lower bits are.
                var entryTicketIdMask = entry.Ctrl >> 16;
                if (entryTicketIdMask == s_ProductCodeInfoReference)
                {
                    var entryEnum = CmConvert.ToGlobalEntryOption(entry.Ctrl);
                    if (entryEnum == s_EntryOptionUsageData)
                    {
                        // Substring counts characters from the decoded string, so DataLen is
                        // applied after decoding rather than to the bytes.
                        return Encoding.UTF8.GetString(entry.Data).Substring(0, (int) entry.DataLen);
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Same session setup as GetProductTicketId. It returns the first entry-data record whose
        /// option is product item text, decoded as UTF-16 little-endian via Encoding.Unicode. If
        /// there is no session or no such record, it returns an empty string.
        /// </summary>
        static string GetProductItemText(UInt32 firmCode, UInt32 product, UInt16 productItemRef)
        {
            CmAccess2 accessDataStruct = new CmAccess2();
            accessDataStruct.FirmCode = firmCode;
            accessDataStruct.ProductCode = product;
            accessDataStruct.ProductItemReference = productItemRef;
            accessDataStruct.Ctrl |= s_AccessCtrlUpdateOrder;
            accessDataStruct.Ctrl |= s_AccessCtrlShowBadEntries;

            HCMSysEntry session = s_CodeMeterApi.CmAccess2(s_DefaultAccessOption, accessDataStruct);

            if (session == null)
            {
                return "";
            }

            CmEntryData[] entries = (CmEntryData[])s_CodeMeterApi.CmGetInfo(session, s_GetInfoEntryData);

            foreach (var entry in entries)
            {
                var entryEnum = CmConvert.ToGlobalEntryOption(entry.Ctrl);
                if (entryEnum == s_EntryOptionProductItemText)
                {
                    // The byte count is capped at the buffer length. For DataLen 20 with a 16-byte
                    // Data array, 16 bytes are decoded, giving 8 characters.
                    return Encoding.Unicode.GetString(entry.Data, 0, Math.Min((int)entry.DataLen, entry.Data.Length));
                }
            }

            return "";
        }
    }
}
