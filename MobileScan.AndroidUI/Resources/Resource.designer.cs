// The app's resource ids, one constant per resource in Resources/ (layouts, ids, menus,
// drawables, strings and dimensions); keep it in step with those files.
namespace MobileScan.AndroidUI
{
    public partial class Resource
    {
        public partial class Dimension
        {
            public const int padding_medium = 0x7f050000;
            public const int text_font_size_large = 0x7f050001;
            public const int text_font_size_medium = 0x7f050002;
        }
        public partial class Drawable
        {
            public const int camera = 0x7f020000;
            public const int camera_highlight = 0x7f020001;
            public const int done = 0x7f020002;
            public const int forward = 0x7f020003;
            public const int motorcycle = 0x7f020004;
            public const int next_button = 0x7f020005;
            public const int right_arrow = 0x7f020006;
            public const int scan2 = 0x7f020007;
            public const int scan2_on = 0x7f020008;
            public const int truck = 0x7f020009;
            public const int update = 0x7f02000a;
            public const int update_blue = 0x7f02000b;
        }
        public partial class Id
        {
            public const int ButtonClear = 0x7f080000;
            public const int ButtonRating = 0x7f080001;
            public const int ButtonReturnAddItem = 0x7f080002;
            public const int ButtonReturnBarcode = 0x7f080003;
            public const int ButtonReturnComplete = 0x7f080004;
            public const int ButtonReturnPrev = 0x7f080005;
            public const int ButtonSignatureOk = 0x7f080006;
            public const int ButtonSignaturePrev = 0x7f080007;
            public const int ButtonTamperAdd = 0x7f080008;
            public const int ButtonTamperMinus = 0x7f080009;
            public const int cameraScanMenuItem = 0x7f08000a;
            public const int cancelLoginButton = 0x7f08000b;
            public const int detailHeader = 0x7f08000c;
            public const int dialogTitle = 0x7f08000d;
            public const int EditTamperTotes = 0x7f08000e;
            public const int exceptionButton = 0x7f08000f;
            public const int firstName = 0x7f080010;
            public const int ItemAddManual_Add = 0x7f080011;
            public const int ItemAddManual_Cancel = 0x7f080012;
            public const int ItemAddManual_ListView = 0x7f080013;
            public const int ItemAddManual_Minus = 0x7f080014;
            public const int ItemAddManual_Ok = 0x7f080015;
            public const int ItemAddManual_Total = 0x7f080016;
            public const int itemList = 0x7f080017;
            public const int itemRowBarcode = 0x7f080018;
            public const int itemRowPieces = 0x7f080019;
            public const int itemRowState = 0x7f08001a;
            public const int itemScan_addBtn = 0x7f08001b;
            public const int itemScan_cameraBtn = 0x7f08001c;
            public const int itemScan_menu_filterStop = 0x7f08001d;
            public const int itemScan_menu_rejectFilterStop = 0x7f08001e;
            public const int itemScan_menu_ScanType_Barcode = 0x7f08001f;
            public const int itemScan_nextBtn = 0x7f080020;
            public const int itemScan_prevBtn = 0x7f080021;
            public const int itemScan_totalExpectedPieces = 0x7f080022;
            public const int itemScan_totalScannedPieces = 0x7f080023;
            public const int itemScan_totalUnexpectedPieces = 0x7f080024;
            public const int itemScanAlertHeaderAddress1 = 0x7f080025;
            public const int itemScanAlertHeaderAddress2 = 0x7f080026;
            public const int itemScanAlertHeaderCode = 0x7f080027;
            public const int itemScanAlertHeaderName = 0x7f080028;
            public const int LabelReturnExpected = 0x7f080029;
            public const int LabelReturnHeader = 0x7f08002a;
            public const int LabelReturnScanned = 0x7f08002b;
            public const int lastName = 0x7f08002c;
            public const int logInButton = 0x7f08002d;
            public const int logInDriverNumberText = 0x7f08002e;
            public const int logInPasswordText = 0x7f08002f;
            public const int logInProgressBar = 0x7f080030;
            public const int mainLayout = 0x7f080031;
            public const int menu_camera_scan = 0x7f080032;
            public const int menu_map = 0x7f080033;
            public const int menu_return_camera = 0x7f080034;
            public const int mergeButton = 0x7f080035;
            public const int mplArrivalScan = 0x7f080036;
            public const int nextButton = 0x7f080037;
            public const int orderDetailScrollLayout = 0x7f080038;
            public const int orderIdHeader = 0x7f080039;
            public const int orderList = 0x7f08003a;
            public const int orderName = 0x7f08003b;
            public const int OrderReturnTitle = 0x7f08003c;
            public const int orderRowAddress = 0x7f08003d;
            public const int orderRowFromTo = 0x7f08003e;
            public const int orderRowName = 0x7f08003f;
            public const int prevButton = 0x7f080040;
            public const int ratingBar1 = 0x7f080041;
            public const int refreshImageButton = 0x7f080042;
            public const int removeOrdersMenuItem = 0x7f080043;
            public const int ScannedItemsList = 0x7f080044;
            public const int signatureImageView = 0x7f080045;
            public const int SignatureParent = 0x7f080046;
            public const int signButton = 0x7f080047;
            public const int signOutMenuItem = 0x7f080048;
            public const int subHeader = 0x7f080049;
            public const int TextView1 = 0x7f08004a;
            public const int Title = 0x7f08004b;
            public const int TotalPieces = 0x7f08004c;
            public const int versionId = 0x7f08004d;
        }
        public partial class Layout
        {
            public const int ExceptionCode = 0x7f030000;
            public const int ItemManualAdd = 0x7f030001;
            public const int ItemManualAddDialog = 0x7f030002;
            public const int ItemScan = 0x7f030003;
            public const int ItemScanAlertDialogHeader = 0x7f030004;
            public const int ItemScanRow = 0x7f030005;
            public const int LogInSignUp = 0x7f030006;
            public const int OrderCompleteLayout = 0x7f030007;
            public const int OrderDetailLayout = 0x7f030008;
            public const int OrderList = 0x7f030009;
            public const int OrderListFragment = 0x7f03000a;
            public const int OrderListRow = 0x7f03000b;
            public const int OrderReturn = 0x7f03000c;
            public const int RatingInput = 0x7f03000d;
            public const int SelectRow = 0x7f03000e;
            public const int Signature = 0x7f03000f;
        }
        public partial class Menu
        {
            public const int ItemScanMenu = 0x7f070000;
            public const int OrderDetailActivityMenu = 0x7f070001;
            public const int orderlist_menu = 0x7f070002;
            public const int ReturnMenu = 0x7f070003;
        }
        public partial class String
        {
            public const int arrival_scan_code = 0x7f060000;
            public const int doorScan = 0x7f060001;
            public const int scanPrefix = 0x7f060002;
        }
    }
}
