/*
 * Holds shared string constants: keys naming UI visibility states, installer property and feature
 * names, bundle package ids, the state values passed to the ExtraSteps helper, and MSI product
 * codes. Many values repeat their member name, but several differ, so callers must compare against
 * the value, not the name. Within these files, Program reads ExtraStepsState and
 * ExtraStepsInstallState, and PreviousSnagitDetection reads ProductCode and the 27 per-release
 * codes. Because these are const, a compiled consumer keeps the value it was built with until it
 * is rebuilt.
 */
namespace SnagitBA
{
  public static class Constants
  {
    /// <summary>
    /// This is a relative path with no root, and the base folder it gets joined to is not set here.
    /// </summary>
    public const string DEFAULT_INSTALL_DIRECTORY = @"ObsaDex\Snagit 2024";

    /// <summary>
    /// UI state keys, where each value equals its member name, so the name doubles as the key text.
    /// </summary>
    public const string MainPage_InstallVisible = "MainPage_InstallVisible";
    public const string MainPage_ModifyRepairUninstallVisible = "MainPage_ModifyRepairUninstallVisible";
    public const string MainPage_ProgressVisible = "MainPage_ProgressVisible";
    public const string MainPage_SnagitIsRunningVisible = "MainPage_SnagitIsRunningVisible";
    public const string MainPage_ErrorVisible = "MainPage_ErrorVisible";
    public const string MainPage_FinishedVisible = "MainPage_FinishedVisible";
    public const string Install_InstallPanelVisible = "Install_InstallPanelVisible";
    public const string Install_OptionsPanelVisible = "Install_OptionsPanelVisible";
    public const string ModifyRepairUninstall_MainPageVisible = "ModifyRepairUninstall_MainPageVisible";
    public const string ModifyRepairUninstall_RemovePageVisible = "ModifyRepairUninstall_RemovePageVisible";
    public const string ModifyRepairUninstall_ModifyPageVisible = "ModifyRepairUninstall_ModifyPageVisible";
    /// <summary>
    /// Installer property names, each value equal to its member name.
    /// </summary>
    public const string INSTALLDIR = "INSTALLDIR";
    public const string TSC_START_NOW = "TSC_START_NOW";
    public const string TSC_DESKTOP_LINK = "TSC_DESKTOP_LINK";
    public const string TSC_START_AUTO = "TSC_START_AUTO";
    public const string TSC_DATA_STORE = "TSC_DATA_STORE";
    public const string TSC_TUDI_OPTIN = "TSC_TUDI_OPTIN";
    public const string TSC_ALLOW_FTP = "TSC_ALLOW_FTP";
    public const string TSC_DISABLE_SQLCE = "TSC_DISABLE_SQLCE";
    public const string TSC_BOOTSTRAPPER_INTERNAL_STATE = "TSC_BOOTSTRAPPER_INTERNAL_STATE";
    /// <summary>
    /// Compare against these values, not the names: InternalState_Install holds the string Install,
    /// so comparisons need these exact capitalised strings.
    /// </summary>
    public const string InternalState_Install = "Install";
    public const string InternalState_Uninstall = "Uninstall";
    public const string InternalState_Modify = "Modify";
    public const string InternalState_Repair = "Repair";
    public const string InternalState_Cancel = "Cancel";

    /// <summary>
    /// Feature property names, one per optional component, with each value equal to its member
    /// name.
    /// </summary>
    public const string TSC_FEATURE_PRINTER = "TSC_FEATURE_PRINTER";
    public const string TSC_FEATURE_EXPLORERMENU = "TSC_FEATURE_EXPLORERMENU";
    public const string TSC_FEATURE_WORDACCESSORY = "TSC_FEATURE_WORDACCESSORY";
    public const string TSC_FEATURE_EXCELACCESSORY = "TSC_FEATURE_EXCELACCESSORY";
    public const string TSC_FEATURE_POWERPOINTACCESSORY = "TSC_FEATURE_POWERPOINTACCESSORY";
    public const string TSC_FEATURE_SCREENCASTACCESSORY = "TSC_FEATURE_SCREENCASTACCESSORY";
    public const string TSC_FEATURE_CAMTASIASTUDIOACCESSORY = "TSC_FEATURE_CAMTASIASTUDIOACCESSORY";
    public const string TSC_FEATURE_YOUTUBEACCESSORY = "TSC_FEATURE_YOUTUBEACCESSORY";
    public const string TSC_FEATURE_GOOGLEDRIVEACCESSORY = "TSC_FEATURE_GOOGLEDRIVEACCESSORY";
    public const string TSC_FEATURE_DROPBOXACCESSORY = "TSC_FEATURE_DROPBOXACCESSORY";
    public const string TSC_FEATURE_ONEDRIVEACCESSORY = "TSC_FEATURE_ONEDRIVEACCESSORY";
    public const string TSC_FEATURE_ONENOTEACCESSORY = "TSC_FEATURE_ONENOTEACCESSORY";
    public const string TSC_FEATURE_SLACKACCESSORY = "TSC_FEATURE_SLACKACCESSORY";
    public const string TSC_FEATURE_BOXACCESSORY = "TSC_FEATURE_BOXACCESSORY";
    public const string TSC_FEATURE_EVERNOTEACCESSORY = "TSC_FEATURE_EVERNOTEACCESSORY";
    public const string TSC_FEATURE_TWITTERACCESSORY = "TSC_FEATURE_TWITTERACCESSORY";
    public const string TSC_FEATURE_SHAREPOINTACCESSORY = "TSC_FEATURE_SHAREPOINTACCESSORY";
    public const string TSC_FEATURE_MICROSOFTTEAMSACCESSORY = "TSC_FEATURE_MICROSOFTTEAMSACCESSORY";

    /// <summary>
    /// Two package ids, x86 first and then x64. This is static readonly rather than const because
    /// an array cannot be const, so any caller can still reassign its elements.
    /// </summary>
    public static readonly string[] SnagitInstallerPackageId = { "SnagitInstallerX86", "SnagitInstallerX64" };
    public const string Images = "Images";
    public const string SnagIt_Printer_Files = "SnagIt_Printer_Files";
    public const string SnagIt_Printer = "SnagIt_Printer";
    public const string Explorer_Menu_Extension = "Explorer_Menu_Extension";
    public const string Accessory_Word = "Accessory_Word";
    public const string Accessory_Excel = "Accessory_Excel";
    public const string Accessory_PowerPoint = "Accessory_PowerPoint";
    /// <summary>
    /// Here and in the next two entries the value differs from the member name:
    /// Accessory_Screencast holds Accessory_Screeencast, the next holds Accessory_CS, and
    /// Accessory_YouTube differs only in case, so lookups must use the value.
    /// </summary>
    public const string Accessory_Screencast = "Accessory_Screeencast";
    public const string Accessory_CamtasiaStudio = "Accessory_CS";
    public const string Accessory_YouTube = "Accessory_Youtube";
    public const string Accessory_GoogleDrive = "Accessory_GoogleDrive";
    public const string Accessory_Dropbox = "Accessory_Dropbox";
    public const string Accessory_OneDrive = "Accessory_OneDrive";
    public const string Accessory_OneNote = "Accessory_OneNote";
    public const string Accessory_Slack = "Accessory_Slack";
    public const string Accessory_Box = "Accessory_Box";
    public const string Accessory_Evernote = "Accessory_Evernote";
    public const string Accessory_Twitter = "Accessory_Twitter";
    public const string Accessory_SharePoint = "Accessory_SharePoint";
    public const string Accessory_MicrosoftTeams = "Accessory_MicrosoftTeams";
    public const string Accessory_FTP = "Accessory_FTP";
    /// <summary>
    /// This is the same property name PreviousSnagitDetection puts on the msiexec command line,
    /// where that method spells it inline.
    /// </summary>
    public const string UPGRADINGPRODUCTCODE = "UPGRADINGPRODUCTCODE";
    public const string UPGRADE_1 = "UPGRADE_1";
    /// <summary>
    /// Key of the ExtraStepsState=value argument that Program splits on '='. Program acts only when
    /// the value is exactly install, compared case-sensitively.
    /// </summary>
    public const string ExtraStepsState = "ExtraStepsState";
    public const string ExtraStepsInstallState = "install";
    /// <summary>
    /// Program's shown logic does not branch on these two. With either one it skips removal but
    /// still registers the protocol when InstallDir is given.
    /// </summary>
    public const string ExtraStepsUninstallState = "uninstall";
    public const string ExtraStepsRepairState = "repair";
    /// <summary>
    /// Bundle package ids, compared as exact strings, whose values differ from their member names.
    /// </summary>
    public const string DotNetPackageId = "NetFx472Redist";
    public const string WebView2PackageId = "WebView2Setup";
    public const string UninstallerToolPackageId = "UninstallerTool";
    /// <summary>
    /// Installer property names, each value equal to its member name.
    /// </summary>
    public const string TSC_UNINSTALL_PREVIOUS_MAJORS = "TSC_UNINSTALL_PREVIOUS_MAJORS";
    public const string FORCE_DOTNET_ALREADY_INSTALLED = "FORCE_DOTNET_ALREADY_INSTALLED";
    public const string TSC_NEWER_MAJORS_TO_KEEP = "TSC_NEWER_MAJORS_TO_KEEP";
    public const string TSC_INSTALLED_BY_UPDATER = "TSC_INSTALLED_BY_UPDATER";
    public const string ProgramFiles6432Folder = "ProgramFiles6432Folder";

    /// <summary>
    /// The current product code, sent as UPGRADINGPRODUCTCODE when each earlier release is removed.
    /// It is not in PreviousSnagitVersions, so that list never targets the current install.
    /// </summary>
    public const string ProductCode = "{001D6052-F43B-4ACC-B259-B9AA9A07F21A}";

    /// <summary>
    /// 27 earlier-release codes, each listed once in
    /// PreviousSnagitDetection.PreviousSnagitVersions. A new code must be added both here and to
    /// that array for it to be removed on install.
    /// </summary>
    public const string ProductCode24_3_9 = "{EFCC3C5C-C4D4-4BE4-B4A4-A1BDD498B657}";
    public const string ProductCode24_3_8 = "{1E2EE1E0-D0A0-466B-95A9-8FC9B8369694}";
    public const string ProductCode24_3_7 = "{A8694C69-D6C5-446B-92E1-82269DA718FF}";
    public const string ProductCode24_3_6 = "{2F473438-9506-4C6F-B615-68D6C60A7D75}";
    public const string ProductCode24_3_5 = "{DECE8BF0-C391-4792-973C-6719D827AC5B}";
    public const string ProductCode24_3_4 = "{C10776D4-72FD-406D-AE4A-A704B0CAD59E}";
    public const string ProductCode24_3_3 = "{369E01BF-671A-419E-9E59-AC7ABCA44D93}";
    public const string ProductCode24_3_2 = "{73B1C43E-EB47-48CB-AB4C-54565EB9FD62}";
    public const string ProductCode24_3_1 = "{4CFC00DD-C98D-4A7D-BD34-AD9B3C6FA22A}";
    public const string ProductCode24_3_0 = "{407A9557-368C-4F82-9988-0568A845BE6E}";
    public const string ProductCode24_2_5 = "{61DA2881-5AC9-4F57-8B91-DCB8687011AD}";
    public const string ProductCode24_2_4 = "{A7E6FF7E-384B-4581-9366-14ED0014D7EF}";
    public const string ProductCode24_2_3 = "{972A15EC-DE4B-47B7-9EFF-BF45E834C321}";
    public const string ProductCode24_2_2 = "{86402375-64B7-4238-B6E6-468567BB1170}";
    public const string ProductCode24_2_1 = "{D1FAEA38-7667-4DBF-8ADE-85C3C652BD01}";
    public const string ProductCode24_2_0 = "{15A909CB-ACCE-462B-8921-1A2CA2B670A2}";
    public const string ProductCode24_1_5 = "{42FD615F-1635-43D1-B574-DADD55E8AC1A}";
    public const string ProductCode24_1_4 = "{C0A88A47-755A-47DC-AAEB-18B3C9EE0511}";
    public const string ProductCode24_1_3 = "{36029F23-DEC7-4338-8758-460A39F49A5A}";
    public const string ProductCode24_1_2 = "{EED321BD-8504-4200-9B6C-75F621C269B1}";
    public const string ProductCode24_1_1 = "{A2C31E9F-7C0A-4ADB-9E67-8CAA058F872F}";
    public const string ProductCode24_1_0 = "{904309C4-9734-43B9-B680-56F486B645A3}";
    public const string ProductCode24_0_4 = "{353C1D13-E288-4F38-A3FD-5949F1172CB3}";
    public const string ProductCode24_0_3 = "{9155F516-68CA-44A7-BA44-44BABEB927FA}";
    public const string ProductCode24_0_2 = "{49A2513F-6D9A-4DE8-8F23-5DE5BEC8F8AF}";
    public const string ProductCode24_0_1 = "{04A7D330-6083-4F8C-9D58-6F768159D6DA}";
    public const string ProductCode24_0_0 = "{8E19A56C-95D4-416B-A80A-A5F9A7DA46CD}";
  }
}
