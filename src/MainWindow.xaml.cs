/*
 * Reads four on/off platform settings, called here PPM, PEG, PCH and DLAC, from the firmware setup
 * interface through an EasySetupComWrapper. It shows them as toggle switches and writes them back
 * when Apply is pressed. Each setting is held as a TuningConfigData, whose CurrentValue follows
 * the toggles and whose ActiveValue keeps the last committed value. On Apply that data is copied
 * into a SaveTunningConfigData and converted to device values. Startup loads the skin and language
 * first, then the firmware data, and the window also follows later accent, theme and language
 * change events.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using Gigabyte.Diagnostics;
using Gigabyte.MultiLanguage;
using Gigabyte.SkinColor;
using Gigabyte.HwidManager;
using Gigabyte.ComputerSystemHardware.BIOS.EasyFunctions;
using Gigabyte.EasyTune.Common;
using PlatformPowerMgmt.Themes;
using MahApps.Metro.Controls;

namespace PlatformPowerMgmt
{
    /// <summary>
    ///  Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        /// <summary>
        /// Byte application ids that are matched against each device description's
        /// Attribute.cApplicationId. APPID_CPU_BCLK and APPID_GFX_RATIO get special value
        /// conversion in RetrieveConfiguration and UpdateSettingData.
        /// </summary>
        private const byte APPID_FASTBOOT = 22;
        private const byte APPID_ACMODE = 23;
        private const byte APPID_ENTER_BIOS = 24;
        private const byte APPID_CPU_BCLK = 1;
        private const byte APPID_CPU_RATIO = 2;
        private const byte APPID_CPU_1C = 3;
        private const byte APPID_CPU_2C = 4;
        private const byte APPID_CPU_3C = 5;
        private const byte APPID_CPU_4C = 6;
        private const byte APPID_CPU_5C = 7;
        private const byte APPID_CPU_6C = 8;
        private const byte APPID_DDR_RATIO = 9;
        private const byte APPID_DDR_XMP = 10;
        private const byte APPID_GFX_RATIO = 11;
        private const byte APPID_GFX_DVID = 15;
        private const byte APPID_VCORE_OVERRIDE = 16;
        private const byte APPID_GFX_OVERRIDE = 17;
        private const byte APPID_VCORE_DVID = 18;
        private const byte APPID_CPU_7C = 28;
        private const byte APPID_CPU_8C = 29;
        private const byte APPID_CPU_9C = 30;
        private const byte APPID_CPU_10C = 31;
        private const byte APPID_CPU_11C = 32;
        /// <summary>
        /// The last four ids pick the four descriptions this window edits, one for each
        /// Retrieve*Data method.
        /// </summary>
        private const byte APPID_PLATFORM_POWER_MANAGEMENT = 33;
        private const byte APPID_PEG_ASPM = 34;
        private const byte APPID_PCH_ASPM = 35;
        private const byte APPID_DMI_LINK_ASPM_CONTROL = 36;

        /// <summary>
        /// Registered as a dependency property, with a default of Unknown, so XAML can bind or
        /// style on it; InitGuiResource sets it from the theme manager.
        /// </summary>
        public static readonly DependencyProperty MotherboardProductTypeProperty = DependencyProperty.Register("MotherboardProductType", typeof(MotherboardProductTypes), typeof(MainWindow), new UIPropertyMetadata(MotherboardProductTypes.Unknown));

        /// <summary>
        /// Guards the one-time work in MainWindow_Loaded, because Loaded can be raised more than
        /// once for the same window.
        /// </summary>
        public bool HasLoaded { get; protected set; }
        public GuiAccentColors AccentColor { get; set; }
        public AppThemeTypes AppTheme { get; set; }
        public MotherboardProductTypes MotherboardProductType
        {
            get { return (MotherboardProductTypes)GetValue(MainWindow.MotherboardProductTypeProperty); }
            set { SetValue(MainWindow.MotherboardProductTypeProperty, value); }
        }

        /// <summary>
        /// Created lazily by InitLanguageResource and disposed when the dispatcher shuts down; it
        /// raises MultiLanguageChanged.
        /// </summary>
        private MultiLanguagePath m_cultureManager = null;
        /// <summary>
        /// Created lazily by InitAccentColorChangedEventHandler and disposed when the dispatcher
        /// shuts down; it raises the accent and theme change events.
        /// </summary>
        private GuiSkinInfo m_themeManager = null;
        /// <summary>
        /// Every firmware read and write in this window goes through this wrapper; it must exist
        /// before RetrieveAllData runs.
        /// </summary>
        private EasySetupComWrapper m_easySetupMgr = null;
        /// <summary>
        /// Each Src field is null when no matching description exists. CurrentValue follows the
        /// toggles, and ActiveValue holds the value last read or applied.
        /// </summary>
        private TuningConfigData pPPMSrcData = null;    // Source data
        private TuningConfigData pPEGSrcData = null;
        private TuningConfigData pPCHSrcData = null;
        private TuningConfigData pDLACSrcData = null;
        /// <summary>
        /// Reused on every Apply: ToSaveTunningConfigData copies the matching Src fields into these
        /// objects before they are sent out.
        /// </summary>
        private SaveTunningConfigData pPPMData = null;  // Destinated data to save
        private SaveTunningConfigData pPEGData = null;
        private SaveTunningConfigData pPCHData = null;
        private SaveTunningConfigData pDLACData = null;

        #region Class construction and overridden methods
        public MainWindow()
        {
            // InitializeComponent must run first, because InitGuiResource and InitObjects use
            // named controls such as mainGrid and the toggle switches.
            this.InitializeComponent();

            // AccentColor and AppTheme are seeded here so that ChangeSkin and ChangeAppTheme can
            // compare against them. Because the seed is Blue, ChangeSkin(Blue) returns early,
            // which is why InitGuiResource applies image resources itself for Blue.
            this.HasLoaded = false;
            this.AccentColor = GuiAccentColors.Blue;
            this.AppTheme = AppThemeTypes.Light;
            this.InitGuiResource();

            this.Loaded += this.MainWindow_Loaded;
            this.Dispatcher.ShutdownStarted += this.Dispatcher_ShutdownStarted;

            // Firmware data is loaded last, once the skin and language resources are in place.
            this.InitObjects();
        }

        private void InitObjects()
        {
            try
            {
                // These instances are replaced when RetrieveAllData assigns its out parameters, so
                // a Src field ends up null whenever its description is not found.
                this.pPPMSrcData = new TuningConfigData();
                this.pPEGSrcData = new TuningConfigData();
                this.pPCHSrcData = new TuningConfigData();
                this.pDLACSrcData = new TuningConfigData();
                this.pPPMData = new SaveTunningConfigData();
                this.pPEGData = new SaveTunningConfigData();
                this.pPCHData = new SaveTunningConfigData();
                this.pDLACData = new SaveTunningConfigData();
                this.m_easySetupMgr = new EasySetupComWrapper();

                // Any exception from the wrapper reaches the catch below. A null Src means its id
                // was missing from the description list; either case disables the whole grid
                // rather than showing partial toggles.
                this.RetrieveAllData();
                if (this.pPPMSrcData == null || this.pPEGSrcData == null || this.pPCHSrcData == null || this.pDLACSrcData == null)
                {
                    // Disable all controls
                    this.mainGrid.IsEnabled = false;
                }
                else
                {
                    // Set ToggleSwitchButton status 
                    this.CheckPPMStatus(ref this.pPPMSrcData);
                    // The order matters for visibility: CheckPPMStatus hides or shows the three
                    // child toggles, and the next calls only set their checked state.
                    this.CheckPEGStatus(ref this.pPEGSrcData);
                    this.CheckPCHStatus(ref this.pPCHSrcData);
                    this.CheckDMILinkAspmStatus(ref this.pDLACSrcData);
                }
            }
            catch (Exception ex)
            {
                // The failure is logged to the event-log category, and the grid is disabled so no
                // toggle can change values that were never read.
                DebugConsole.WriteLine(ex, EventLogEntryType.Error);
                this.mainGrid.IsEnabled = false;
            }
        }
        #endregion

        #region Common functions
        /// <summary>
        /// Each call below reads the full description list from the wrapper again, so four reads
        /// happen per refresh.
        /// </summary>
        private void RetrieveAllData()
        {
            this.RetrievePPMData(out this.pPPMSrcData);
            this.RetrievePEGData(out this.pPEGSrcData);
            this.RetrievePCHData(out this.pPCHSrcData);
            this.RetrieveDMILINKData(out this.pDLACSrcData);
        }
        /// <summary>
        /// Copies only the four fields the write path needs: id, type, current value and
        /// editability.
        /// </summary>
        private void ToSaveTunningConfigData(ref TuningConfigData pSrcData, ref SaveTunningConfigData pDestData)
        {
            // A null source leaves the destination with whatever values it already holds, and
            // UpdateSettingData still receives it in the list.
            if (pSrcData == null)
            {
                /* Do nothing. Leave the destination data with default values. */
                return;
            }

            // UpdateSettingData matches on ApplicationId, so this copy is what ties the save
            // object to a device description.
            pDestData.ApplicationId = pSrcData.ApplicationId;
            pDestData.Type = pSrcData.Type;
            pDestData.CurrentValue = pSrcData.CurrentValue;
            pDestData.IsEditable = pSrcData.IsEditable;
        }
        private void UpdateAllData()
        {
            // Committing ActiveValue before the write means a later Cancel reverts to these
            // values, even if the write below throws.
            pPPMSrcData.ActiveValue = pPPMSrcData.CurrentValue;
            pPCHSrcData.ActiveValue = pPCHSrcData.CurrentValue;
            pPEGSrcData.ActiveValue = pPEGSrcData.CurrentValue;
            pDLACSrcData.ActiveValue = pDLACSrcData.CurrentValue;

            this.ToSaveTunningConfigData(ref this.pPPMSrcData, ref this.pPPMData);
            this.ToSaveTunningConfigData(ref this.pPCHSrcData, ref this.pPCHData);
            this.ToSaveTunningConfigData(ref this.pPEGSrcData, ref this.pPEGData);
            this.ToSaveTunningConfigData(ref this.pDLACSrcData, ref this.pDLACData);

            // The list is built in the order PPM, PCH, PEG, DLAC; UpdateSettingData matches by
            // application id, so the order does not decide which device gets which value.
            List<SaveTunningConfigData> pSaveTunningConfigDatas = new List<SaveTunningConfigData>();
            pSaveTunningConfigDatas.Add(this.pPPMData);
            pSaveTunningConfigDatas.Add(this.pPCHData);
            pSaveTunningConfigDatas.Add(this.pPEGData);
            pSaveTunningConfigDatas.Add(this.pDLACData);
            this.UpdateSettingData(ref pSaveTunningConfigDatas);
        }
        /// <summary>
        /// Any nonzero CurrentValue counts as on. Zero unchecks the master switch and hides the
        /// three dependent switches, so their settings cannot be changed while it is off.
        /// </summary>
        private void CheckPPMStatus(ref TuningConfigData pData)
        {
            // Example: CurrentValue 0 leaves only the master switch visible, while CurrentValue 1
            // or 2 shows all four switches.
            if (pData.CurrentValue == 0)
            {
                this.enablePlatformPowerMgmtToggleSwitchButton.IsChecked = false;
                this.pegAspmToggleSwitchButton.Visibility = Visibility.Hidden;
                this.pchAspmToggleSwitchButton.Visibility = Visibility.Hidden;
                this.dmiLinkAspmToggleSwitchButton.Visibility = Visibility.Hidden;
            }
            else
            {
                this.enablePlatformPowerMgmtToggleSwitchButton.IsChecked = true;
                this.pegAspmToggleSwitchButton.Visibility = Visibility.Visible;
                this.pchAspmToggleSwitchButton.Visibility = Visibility.Visible;
                this.dmiLinkAspmToggleSwitchButton.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// As with the other status methods, zero means unchecked and every other value means
        /// checked.
        /// </summary>
        private void CheckPCHStatus(ref TuningConfigData pData)
        {
            if (pData.CurrentValue == 0)
            {
                this.pchAspmToggleSwitchButton.IsChecked = false;
            }
            else
            {
                this.pchAspmToggleSwitchButton.IsChecked = true;
            }
        }
        private void CheckPEGStatus(ref TuningConfigData pData)
        {
            if (pData.CurrentValue == 0)
            {
                this.pegAspmToggleSwitchButton.IsChecked = false;
            }
            else
            {
                this.pegAspmToggleSwitchButton.IsChecked = true;
            }
        }
        /// <summary>
        /// Applies the zero-is-off rule to the DLAC data.
        /// </summary>
        private void CheckDMILinkAspmStatus(ref TuningConfigData pData)
        {
            if (pData.CurrentValue == 0)
            {
                this.dmiLinkAspmToggleSwitchButton.IsChecked = false;
            }
            else
            {
                this.dmiLinkAspmToggleSwitchButton.IsChecked = true;
            }
        }
        #endregion

        #region Gui handlers
        /// <summary>
        /// Values from the theme manager override these defaults; if that call fails it falls back
        /// to Blue, Light and Unknown.
        /// </summary>
        private void InitGuiResource()
        {
            GuiAccentColors newAccentColor = GuiAccentColors.Blue;
            AppThemeTypes newAppTheme = AppThemeTypes.Dark;
            MotherboardProductTypes newMotherboardProductType = MotherboardProductTypes.Unknown;

            this.InitAccentColorChangedEventHandler(out newAccentColor, out newAppTheme, out newMotherboardProductType);
            // The icon is set unconditionally, whereas ChangeSkin can return early when the colour
            // is unchanged.
            this.ChangeWindowIcon(newAccentColor);
            this.ChangeSkin(newAccentColor);
            // For Blue, ChangeSkin returns at once because AccentColor was seeded as Blue, so the
            // image resource would never be applied without this call.
            if (newAccentColor == GuiAccentColors.Blue)
            {
                // Apply default color resource
                this.ChangeImageResource(newAccentColor);
            }
            // ChangeAppTheme is a no-op when the theme equals the Light seed set in the
            // constructor.
            this.ChangeAppTheme(newAppTheme);
            this.MotherboardProductType = newMotherboardProductType;
            // The glow brush is set only for the Unknown product type; other types keep the brush
            // the window already has.
            this.ChangeAppGlowBrush(newMotherboardProductType);

            // Language resources load after the skin so they are applied to the window once it is
            // styled.
            this.InitLanguageResource();
        }
        /// <summary>
        /// Same visibility rule as CheckPPMStatus, driven by the master switch handlers instead of
        /// stored data; Hidden keeps the layout space reserved.
        /// </summary>
        private void EnablePowerManagementToggleButtons(bool bEnable)
        {
            if (bEnable == false)
            {
                this.pegAspmToggleSwitchButton.Visibility = Visibility.Hidden;
                this.pchAspmToggleSwitchButton.Visibility = Visibility.Hidden;
                this.dmiLinkAspmToggleSwitchButton.Visibility = Visibility.Hidden;
            }
            else
            {
                this.pegAspmToggleSwitchButton.Visibility = Visibility.Visible;
                this.pchAspmToggleSwitchButton.Visibility = Visibility.Visible;
                this.dmiLinkAspmToggleSwitchButton.Visibility = Visibility.Visible;
            }
        }
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting the flag before dispatching makes sure a second Loaded event does not queue
            // the work again.
            if (this.HasLoaded == false)
            {
                this.HasLoaded = true;

                Application.Current.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                    }
                    ));
            }

        }
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
        }
        /// <summary>
        /// Releases the two managers when the UI dispatcher shuts down; each one is checked for
        /// null because both are created lazily and may not exist.
        /// </summary>
        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            if (this.m_cultureManager != null)
            {
                this.m_cultureManager.Dispose();
            }

            if (this.m_themeManager != null)
            {
                this.m_themeManager.Dispose();
            }
        }
        #endregion

        private void applyButton_Click(object sender, RoutedEventArgs e)
        {
            // Commits the current toggle state as active and writes it to the firmware; an
            // exception from the wrapper is not caught here.
            this.UpdateAllData();
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Restores each setting to the value last read or applied, then the Check methods
            // redraw the toggles and the visibility of the dependent switches.
            this.pPPMSrcData.CurrentValue = this.pPPMSrcData.ActiveValue;
            this.pPEGSrcData.CurrentValue = this.pPEGSrcData.ActiveValue;
            this.pPCHSrcData.CurrentValue = this.pPCHSrcData.ActiveValue;
            this.pDLACSrcData.CurrentValue = this.pDLACSrcData.ActiveValue;

            this.CheckPPMStatus(ref this.pPPMSrcData);
            this.CheckPEGStatus(ref this.pPEGSrcData);
            this.CheckPCHStatus(ref this.pPCHSrcData);
            this.CheckDMILinkAspmStatus(ref this.pDLACSrcData);
        }

        private void enablePlatformPowerMgmtToggleSwitchButton_Checked(object sender, RoutedEventArgs e)
        {
            // The toggle handlers change only CurrentValue; nothing reaches the firmware until
            // Apply.
            this.pPPMSrcData.CurrentValue = 1;
            // Shows the three dependent switches as soon as the master switch is turned on.
            this.EnablePowerManagementToggleButtons(true);
        }

        private void enablePlatformPowerMgmtToggleSwitchButton_Unchecked(object sender, RoutedEventArgs e)
        {
            // Turning the master off hides the dependent switches but leaves their CurrentValue
            // unchanged, so those values are still written on Apply.
            this.pPPMSrcData.CurrentValue = 0;
            this.EnablePowerManagementToggleButtons(false);
        }

        private void enablePEGASPMToggleSwitchButton_Checked(object sender, RoutedEventArgs e)
        {
            // Each child toggle writes 1 or 0 into its own Src CurrentValue.
            this.pPEGSrcData.CurrentValue = 1;
        }

        private void enablePEGASPMToggleSwitchButton_Unchecked(object sender, RoutedEventArgs e)
        {
            this.pPEGSrcData.CurrentValue = 0;
        }

        private void enablePCHASPMToggleSwitchButton_Checked(object sender, RoutedEventArgs e)
        {
            this.pPCHSrcData.CurrentValue = 1;
        }

        private void enablePCHASPMToggleSwitchButton_Unchecked(object sender, RoutedEventArgs e)
        {
            this.pPCHSrcData.CurrentValue = 0;
        }

        private void enableDMILINKASPMToggleSwitchButton_Checked(object sender, RoutedEventArgs e)
        {
            this.pDLACSrcData.CurrentValue = 1;
        }

        private void enableDMILINKASPMToggleSwitchButton_Unchecked(object sender, RoutedEventArgs e)
        {
            this.pDLACSrcData.CurrentValue = 0;
        }

        #region BIOS access data functions
        /// <summary>
        /// Converts a raw device description into a TuningConfigData. It sets the id, the title
        /// looked up by id and the 33MHz flag, then derives a display value from CurrentValue.
        /// After that it copies every value range, narrowed to UInt32 by Convert.ToUInt32, which
        /// throws OverflowException for values above UInt32.MaxValue.
        /// </summary>
        private void RetrieveConfiguration(ref EasySetupDeviceDescription deviceDescription, ref TuningConfigData pTunningConfigData)
        {
            ulong BaseValue = 0;
            ulong Increment = 0;
            ulong MaximumValue = 0;
            ulong Precision = 0;
            ulong currentValue = 0;
            string deviceDescriptionTitle = string.Empty;

            // Ids are written before the title lookup and before the BCLK and GFX checks, because
            // those checks read pTunningConfigData.ApplicationId.
            pTunningConfigData.ApplicationId = deviceDescription.Attribute.cApplicationId;
            this.RetrieveDeviceDescriptionTitle(deviceDescription.Attribute.cApplicationId, out deviceDescriptionTitle);
            pTunningConfigData.Title = deviceDescriptionTitle;
            pTunningConfigData.IsSpecialIndexBase33MHZ = deviceDescription.Attribute.bSpecialIndexBase33MHZ;
            // The raw CurrentValue is used when it is positive or when the first range starts at
            // zero; otherwise DefaultValue is used. Example: CurrentValue 0 with a first BaseValue
            // of 100 yields DefaultValue. ValueRanges must hold at least one entry for this test.
            if (deviceDescription.CurrentValue > 0 || deviceDescription.ValueRanges[0].BaseValue == 0)
            {
                // For index-based values, index 0 and 1 can be taken by the Auto and Normal
                // options, so the derived value is shifted up by one for each option that exists.
                if (deviceDescription.Attribute.bIndexBaseValue == true)
                {
                    EasyValueRange currentVR = deviceDescription.ValueRanges[0];
                    // The BCLK id under 8000 is converted from an index into a value measured from
                    // the range base.
                    if (pTunningConfigData.ApplicationId == APPID_CPU_BCLK && deviceDescription.CurrentValue < 8000)
                    {
                        // Example: CurrentValue 3, Increment 10, BaseValue 100 with only Auto
                        // present gives pluscnt 1, so (3 - 1) * 10 + 100 = 120, and the shift
                        // below makes it 121.
                        if (deviceDescription.CurrentValue < currentVR.Increment && deviceDescription.CurrentValue != 0)
                        {
                            ulong pluscnt = 0;
                            if (deviceDescription.Attribute.bAutoOption == true)
                            {
                                pluscnt++;
                            }
                            if (deviceDescription.Attribute.bNormalOptionExistence == true)
                            {
                                pluscnt++;
                            }
                            currentValue = (deviceDescription.CurrentValue - pluscnt) * currentVR.Increment + currentVR.BaseValue;
                        }
                        else
                        {
                            // Otherwise the raw value is taken as an offset from the base:
                            // CurrentValue 25 with BaseValue 100 gives 125.
                            currentValue = deviceDescription.CurrentValue + currentVR.BaseValue;
                        }
                    }
                    else
                    {
                        currentValue = deviceDescription.CurrentValue;
                    }

                    // Example for another id: CurrentValue 2 with both Auto and Normal present
                    // becomes 4.
                    if (deviceDescription.Attribute.bAutoOption == true)
                    {
                        currentValue = currentValue + 1;
                    }
                    if (deviceDescription.Attribute.bNormalOptionExistence == true)
                    {
                        currentValue = currentValue + 1;
                    }
                }
                else
                {
                    currentValue = deviceDescription.CurrentValue;
                }
            }
            else
            {
                currentValue = deviceDescription.DefaultValue;
            }

            // ActiveValue starts equal to CurrentValue so that Cancel before any Apply restores
            // the value that was read.
            pTunningConfigData.CurrentValue = Convert.ToUInt32(currentValue);
            pTunningConfigData.DefaultValue = Convert.ToUInt32(deviceDescription.DefaultValue);
            pTunningConfigData.ActiveValue = pTunningConfigData.CurrentValue;

            // Ranges are appended to ValueRanges, so calling this twice on the same object would
            // duplicate them.
            for (int idx = 0; idx < deviceDescription.ValueRanges.Count; ++idx)
            {
                EasyValueRange valRange = deviceDescription.ValueRanges[idx];
                BaseValue = valRange.BaseValue;
                Increment = valRange.Increment;
                // A Precision of 0 is stored as 1, so later code never divides or scales by zero.
                Precision = (valRange.Precision == 0) ? 1 : valRange.Precision;
                MaximumValue = valRange.MaximumValue;

                // The GFX ratio id with BaseValue at least 100, MaximumValue at least 1000 and
                // Precision and Increment both 1 gets an Increment of 50 instead; for example,
                // range 100..1200 step 1 becomes step 50.
                if (pTunningConfigData.ApplicationId == APPID_GFX_RATIO && BaseValue >= 100 && MaximumValue >= 1000 && Precision == 1 && Increment == 1)
                {
                    Increment = 50;
                }

                TuningValueRange myValueRange = new TuningValueRange();
                myValueRange.BaseValue = Convert.ToUInt32(BaseValue);
                myValueRange.Increment = Convert.ToUInt32(Increment);
                myValueRange.MaximumValue = Convert.ToUInt32(MaximumValue);
                myValueRange.Precision = Convert.ToUInt32(Precision);
                pTunningConfigData.ValueRanges.Add(myValueRange);
            }
        }
        /// <summary>
        /// Reads the device list, builds one EasyCurrentValue for each save entry whose id matches
        /// a description and sends them in a single SetCurrentValue call. DeviceIndex is the
        /// description's position in the list just read, so this read must come before the values
        /// are built.
        /// </summary>
        private void UpdateSettingData(ref List<SaveTunningConfigData> pSaveTunningConfigDatas)
        {
            List<EasySetupDeviceDescription> deviceDescriptions = new List<EasySetupDeviceDescription>();
            List<EasyCurrentValue> currentValues = new List<EasyCurrentValue>();
            ulong currentValue = 0;

            try
            {
                this.m_easySetupMgr.GetCurrentValue(ref deviceDescriptions);
                for (int deviceDesIndex = 0; deviceDesIndex < deviceDescriptions.Count; deviceDesIndex++)
                {
                    EasySetupDeviceDescription eachDescription = deviceDescriptions[deviceDesIndex];
                    // Reset for each description so no value carries over from the previous
                    // device.
                    currentValue = 0;
                    // If two save entries share an id, both produce an entry for the same
                    // DeviceIndex.
                    foreach (SaveTunningConfigData eachSaveTunningConfigData in pSaveTunningConfigDatas)
                    {
                        if (eachSaveTunningConfigData.ApplicationId == eachDescription.Attribute.cApplicationId)
                        {
                            if (eachDescription.Attribute.bIndexBaseValue == true)
                            {
                                currentValue = eachSaveTunningConfigData.CurrentValue;
                                // The Auto and Normal shift applies only from 2 upward; 0 and 1
                                // pass through unchanged. Example: 4 with both flags present
                                // becomes 6, and 1 stays 1.
                                if (currentValue >= 2)
                                {
                                    if (eachDescription.Attribute.bAutoOption == true)
                                    {
                                        currentValue = currentValue + 1;
                                    }
                                    if (eachDescription.Attribute.bNormalOptionExistence == true)
                                    {
                                        currentValue = currentValue + 1;
                                    }
                                }

                                // BCLK values above 8000 are sent as an offset from the first
                                // range base; 8100 with BaseValue 100 is sent as 8000.
                                if (eachSaveTunningConfigData.ApplicationId == APPID_CPU_BCLK && currentValue > 8000)
                                {
                                    currentValue = currentValue - eachDescription.ValueRanges[0].BaseValue;
                                }
                            }
                            else
                            {
                                currentValue = eachSaveTunningConfigData.CurrentValue;
                            }

                            EasyCurrentValue eachCurrentVal = new EasyCurrentValue();
                            eachCurrentVal.DeviceIndex = (UInt64)deviceDesIndex;
                            eachCurrentVal.CurrentValue = currentValue;
                            currentValues.Add(eachCurrentVal);
                        }
                    }
                }

                // If there is no change of any CurrentValue,
                // then do not call the SetCurrentValue
                if (currentValues.Count == 0)
                {
                    return;
                }

                this.m_easySetupMgr.SetCurrentValue(currentValues);
            }
            catch
            {
                // Exceptions from the wrapper propagate to the Apply handler.
                throw;
            }
        }
        /// <summary>
        /// Thin wrapper so RetrieveConfiguration fetches each title by application id through the
        /// same setup manager.
        /// </summary>
        private void RetrieveDeviceDescriptionTitle(byte applicationId, out string pVal)
        {
            this.m_easySetupMgr.GetTitle(applicationId, out pVal);
        }
        private void RetrievePPMData(out TuningConfigData pTunningConfigData)
        {
            try
            {
                // The out value starts as null, so a list without this id reports "not found" to
                // InitObjects.
                pTunningConfigData = null;
                List<EasySetupDeviceDescription> deviceDescriptions = new List<EasySetupDeviceDescription>();
                this.m_easySetupMgr.GetCurrentValue(ref deviceDescriptions);
                // The loop does not stop at the first match; if the id appears more than once, the
                // last matching description wins.
                foreach (EasySetupDeviceDescription eachDescription in deviceDescriptions)
                {
                    // Copied into a local because a foreach iteration variable cannot be passed by
                    // ref.
                    EasySetupDeviceDescription currentDescription = eachDescription;
                    if (currentDescription.Attribute.cApplicationId == APPID_PLATFORM_POWER_MANAGEMENT)
                    {
                        pTunningConfigData = new TuningConfigData();
                        this.RetrieveConfiguration(ref currentDescription, ref pTunningConfigData);

                        // Type and Hint are set after RetrieveConfiguration, because the hint is
                        // built from the Title that call filled in.
                        pTunningConfigData.Type = TuningConfigDataType.Normal;
                        pTunningConfigData.Hint = string.Format("{0} displayed for this element in the user interface", pTunningConfigData.Title);
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Same lookup as RetrievePPMData, selecting the description whose id is APPID_PEG_ASPM.
        /// </summary>
        private void RetrievePEGData(out TuningConfigData pTunningConfigData)
        {
            try
            {
                pTunningConfigData = null;
                List<EasySetupDeviceDescription> deviceDescriptions = new List<EasySetupDeviceDescription>();
                this.m_easySetupMgr.GetCurrentValue(ref deviceDescriptions);
                foreach (EasySetupDeviceDescription eachDescription in deviceDescriptions)
                {
                    EasySetupDeviceDescription currentDescription = eachDescription;
                    if (currentDescription.Attribute.cApplicationId == APPID_PEG_ASPM)
                    {
                        pTunningConfigData = new TuningConfigData();
                        this.RetrieveConfiguration(ref currentDescription, ref pTunningConfigData);

                        pTunningConfigData.Type = TuningConfigDataType.Normal;
                        pTunningConfigData.Hint = string.Format("{0} displayed for this element in the user interface", pTunningConfigData.Title);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same lookup, selecting APPID_PCH_ASPM.
        /// </summary>
        private void RetrievePCHData(out TuningConfigData pTunningConfigData)
        {
            try
            {
                pTunningConfigData = null;
                List<EasySetupDeviceDescription> deviceDescriptions = new List<EasySetupDeviceDescription>();
                this.m_easySetupMgr.GetCurrentValue(ref deviceDescriptions);
                foreach (EasySetupDeviceDescription eachDescription in deviceDescriptions)
                {
                    EasySetupDeviceDescription currentDescription = eachDescription;
                    if (currentDescription.Attribute.cApplicationId == APPID_PCH_ASPM)
                    {
                        pTunningConfigData = new TuningConfigData();
                        this.RetrieveConfiguration(ref currentDescription, ref pTunningConfigData);

                        pTunningConfigData.Type = TuningConfigDataType.Normal;
                        pTunningConfigData.Hint = string.Format("{0} displayed for this element in the user interface", pTunningConfigData.Title);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same lookup, selecting APPID_DMI_LINK_ASPM_CONTROL; the result is stored as the DLAC
        /// data.
        /// </summary>
        private void RetrieveDMILINKData(out TuningConfigData pTunningConfigData)
        {
            try
            {
                pTunningConfigData = null;
                List<EasySetupDeviceDescription> deviceDescriptions = new List<EasySetupDeviceDescription>();
                this.m_easySetupMgr.GetCurrentValue(ref deviceDescriptions);
                foreach (EasySetupDeviceDescription eachDescription in deviceDescriptions)
                {
                    EasySetupDeviceDescription currentDescription = eachDescription;
                    if (currentDescription.Attribute.cApplicationId == APPID_DMI_LINK_ASPM_CONTROL)
                    {
                        pTunningConfigData = new TuningConfigData();
                        this.RetrieveConfiguration(ref currentDescription, ref pTunningConfigData);

                        pTunningConfigData.Type = TuningConfigDataType.Normal;
                        pTunningConfigData.Hint = string.Format("{0} displayed for this element in the user interface", pTunningConfigData.Title);
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region Gui functions
        /// <summary>
        /// Creates the theme manager on first use, subscribes to its accent and theme change
        /// events, and returns the current accent, theme and motherboard type. The out values are
        /// assigned before the try block so they stay defined when the manager fails.
        /// </summary>
        private void InitAccentColorChangedEventHandler(out GuiAccentColors pAccentColor, out AppThemeTypes pAppTheme, out MotherboardProductTypes pMotherboardProductType)
        {
            // Initialize the GUI with default skin
            // to enhance performance
            pAccentColor = GuiAccentColors.Blue;
            pAppTheme = AppThemeTypes.Dark;
            pMotherboardProductType = MotherboardProductTypes.Unknown;

            try
            {
                // The null check makes sure the event handlers are attached only once, even if
                // this method runs again.
                if (this.m_themeManager == null)
                {
                    this.m_themeManager = new GuiSkinInfo();
                    this.m_themeManager.GuiAccentColorChanged += HandleAccentColorChanged;
                    this.m_themeManager.GuiAppThemeChanged += HandleGuiAppThemeChanged;
                }

                this.m_themeManager.GetColor(out pAccentColor);
                this.m_themeManager.GetAppTheme(out pAppTheme);
                this.m_themeManager.GetMotherboardType(out pMotherboardProductType);
            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex, EventLogEntryType.Error);
                // After a failure the theme falls back to Light, which matches the constructor
                // seed, so ChangeAppTheme does nothing.
                pAccentColor = GuiAccentColors.Blue;
                pAppTheme = AppThemeTypes.Light;
                pMotherboardProductType = MotherboardProductTypes.Unknown;
            }

        }
        /// <summary>
        /// Applies colour-specific resources by colour name; any colour other than Green, Orange or
        /// Red maps to Blue.
        /// </summary>
        private void ChangeImageResource(GuiAccentColors newAccentColor)
        {
            string newColorString = "Blue";
            switch (newAccentColor)
            {
                case GuiAccentColors.Green:
                    newColorString = "Green";
                    break;
                case GuiAccentColors.Orange:
                    newColorString = "Orange";
                    break;
                case GuiAccentColors.Red:
                    newColorString = "Red";
                    break;
                default:
                    newColorString = "Blue";
                    break;
            }

            Gigabyte.Resources.EasyTune.ResourcesManager.ApplyResource(Application.Current, newColorString);
        }
        /// <summary>
        /// Resets both accent and icon to Blue; ChangeSkin returns at once if Blue is already
        /// active.
        /// </summary>
        private void ChangeSkin()
        {
            this.ChangeSkin(GuiAccentColors.Blue);
            this.ChangeWindowIcon(GuiAccentColors.Blue);
        }
        /// <summary>
        /// Changes the MahApps accent and the colour resources while keeping the current theme, and
        /// records the new AccentColor only after the style has been applied.
        /// </summary>
        private void ChangeSkin(GuiAccentColors newAccentColor)
        {
            // Returning here on an unchanged colour is what keeps repeated change events from
            // re-applying resources.
            if (this.AccentColor == newAccentColor)
            {
                return;
            }

            string newColorString = "Blue";
            GuiAccentColors actualNewAccentColor = newAccentColor;
            switch (newAccentColor)
            {
                case GuiAccentColors.Green:
                    newColorString = "Green";
                    break;
                case GuiAccentColors.Orange:
                    newColorString = "Orange";
                    break;
                case GuiAccentColors.Red:
                    newColorString = "Red";
                    break;
                default:
                    newColorString = "Blue";
                    // Unlisted colours are stored as Blue so AccentColor always names an accent
                    // that was actually applied.
                    actualNewAccentColor = GuiAccentColors.Blue;
                    break;
            }


            try
            {
                MahApps.Metro.Accent newAccent = null;
                // MahApps accents are matched by name, ignoring case.
                foreach (var accent in MahApps.Metro.ThemeManager.Accents)
                {
                    if (String.Compare(accent.Name, newColorString, true) == 0)
                    {
                        newAccent = accent;
                        break;
                    }
                }

                // A second, string-based equality check against the found accent; if no accent
                // matched, the exception it raises is caught below and no style change is made.
                if (String.Compare(this.AccentColor.ToString(), newAccent.Name, true) == 0)
                {
                    return;
                }

                // Change App Accent
                var existingAppStyle = MahApps.Metro.ThemeManager.DetectAppStyle(Application.Current);
                // DetectAppStyle returns the current theme as Item1, which is passed so only the
                // accent changes.
                var theme = MahApps.Metro.ThemeManager.GetAccent(newColorString);
                MahApps.Metro.ThemeManager.ChangeAppStyle(Application.Current, theme, existingAppStyle.Item1);
                this.AccentColor = actualNewAccentColor;

                Gigabyte.Resources.EasyTune.ResourcesManager.ApplyResource(Application.Current, newColorString);
            }
            catch (Exception ex)
            {
                // Failures go to the console only, and AccentColor keeps its previous value.
                Console.WriteLine(ex);
            }
        }
        /// <summary>
        /// Loads the icon from the Images folder of the same colour; any other enum value falls
        /// back to the Blue icon.
        /// </summary>
        private void ChangeWindowIcon(GuiAccentColors newAccentColor)
        {
            Uri iconUri;
            switch (newAccentColor)
            {
                case GuiAccentColors.Blue:
                case GuiAccentColors.Orange:
                case GuiAccentColors.Green:
                case GuiAccentColors.Red:
                    iconUri = new Uri(string.Format("pack://application:,,,/Images/{0}/app.ico", newAccentColor.ToString()), UriKind.RelativeOrAbsolute);
                    break;
                default:
                    iconUri = new Uri("pack://application:,,,/Images/Blue/app.ico", UriKind.RelativeOrAbsolute);
                    break;
            }
            this.Icon = BitmapFrame.Create(iconUri);
        }
        /// <summary>
        /// Switches the MahApps theme by name while keeping the current accent.
        /// </summary>
        private void ChangeAppTheme(AppThemeTypes newAppTheme)
        {
            if (this.AppTheme == newAppTheme)
            {
                return;
            }

            try
            {
                string newAppThemeStr = newAppTheme.ToString();
                if (String.IsNullOrEmpty(newAppThemeStr) == true)
                {
                    return;
                }

                // AppTheme is recorded before ChangeAppStyle runs, so if the style change throws,
                // AppTheme already holds the new value.
                this.AppTheme = newAppTheme;
                var oldAppStyle = MahApps.Metro.ThemeManager.DetectAppStyle(Application.Current);
                var theme = MahApps.Metro.ThemeManager.GetAppTheme(newAppThemeStr);
                // Item2 of the detected style is the current accent, kept as is.
                MahApps.Metro.ThemeManager.ChangeAppStyle(Application.Current, oldAppStyle.Item2, theme);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }
        /// <summary>
        /// The event can be raised off the UI thread. The colour is captured and the work is queued
        /// on the UI dispatcher, where the equality check and the skin and icon changes run
        /// together.
        /// </summary>
        private void HandleAccentColorChanged(object sender, GuiAccentColorChangedEventArgs e)
        {
            GuiAccentColors newAccentColor = e.AccentColor;

            Application.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() =>
                {
                    try
                    {
                        if (this.AccentColor == newAccentColor)
                        {
                            return;
                        }

                        // Invoke is used on the window's own dispatcher so both changes finish, in
                        // order, before the handler returns.
                        this.Dispatcher.Invoke(new AppAccentColorChangedEventHandler(this.ChangeSkin), newAccentColor);
                        this.Dispatcher.Invoke(new AppAccentColorChangedEventHandler(this.ChangeWindowIcon), newAccentColor);
                    }
                    catch (Exception ex)
                    {
                        DebugConsole.WriteLine(ex, EventLogEntryType.Error);
                    }
                }
                ));
        }
        /// <summary>
        /// Marshals a theme change to the UI thread the same way as the accent handler, skipping
        /// themes that are already active.
        /// </summary>
        private void HandleGuiAppThemeChanged(object sender, GuiAppThemeChangedEventArgs e)
        {
            AppThemeTypes newAppTheme = e.AppTheme;

            Application.Current.Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Normal,
                new Action(() =>
                {
                    try
                    {
                        if (this.AppTheme == newAppTheme)
                        {
                            return;
                        }

                        this.Dispatcher.Invoke(new AppThemeChangedEventHandler(this.ChangeAppTheme), newAppTheme);
                    }
                    catch (Exception ex)
                    {
                        DebugConsole.WriteLine(ex, EventLogEntryType.Error);
                    }
                }
                ));
        }
        /// <summary>
        /// Uses AppColorThemeFinder to find the brush for the Unknown product type and uses it for
        /// both the active and the inactive glow.
        /// </summary>
        private void ChangeAppGlowBrush(MotherboardProductTypes newMotherboardProductType)
        {
            Brush newWindowGlowBrush = null;
            if (newMotherboardProductType == MotherboardProductTypes.Unknown)
            {
                newWindowGlowBrush = PlatformPowerMgmt.Themes.AppColorThemeFinder.FindWindowGlowBrush(this, newMotherboardProductType, true);
                this.GlowBrush = newWindowGlowBrush;
                this.NonActiveGlowBrush = newWindowGlowBrush;
            }
        }
        #endregion

        #region Language Changing Functions
        /// <summary>
        /// Runs once: if the manager already exists, nothing is done again.
        /// </summary>
        private void InitLanguageResource()
        {
            if (this.m_cultureManager != null)
            {
                return;
            }

            this.m_cultureManager = new MultiLanguagePath();
            // The handler is attached before the language check, so a later change away from the
            // eng language still loads resources.
            this.m_cultureManager.MultiLanguageChanged += HandleMultiLanguageChanged;

            string language;
            this.m_cultureManager.GetLanguage(out language);
            // For eng, compared without regard to case, no language file is loaded and the text
            // already in the window stays.
            if (String.Compare(language, "eng", true) == 0)
            {
                return;
            }

            this.LoadLanguageResource();
        }
        /// <summary>
        /// Builds a resource loader over PlatformPowerMgmt.xml for the window's
        /// languageXmlDataProvider and loads the language currently reported by the culture
        /// manager. It runs again after every language change.
        /// </summary>
        private void LoadLanguageResource()
        {
            // MainWindow
            const string LanguageFileName = "PlatformPowerMgmt.xml";
            MultiLanguageResource MainWindowRes = new MultiLanguageResource(this, "languageXmlDataProvider", LanguageFileName);
            string langStr;
            this.m_cultureManager.GetLanguage(out langStr);
            MainWindowRes.LoadResource(langStr, true);
        }
        /// <summary>
        /// Queues the reload on the UI dispatcher because the change event may come from another
        /// thread; the catch covers only the queueing, not the reload itself.
        /// </summary>
        private void HandleMultiLanguageChanged(object sender, MultiLanguageChangedEventArgs e)
        {
            try
            {
                Application.Current.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(() =>
                    {
                        this.LoadLanguageResource();
                    }
                    ));
            }
            catch (Exception ex)
            {
                DebugConsole.WriteLine(ex, EventLogEntryType.Error);
            }
        }
        /// <summary>
        /// Looks up one message text by node name from PlatformPowerMgmt.xml; it returns an empty
        /// string for a blank name or for any lookup failure, so callers never receive null from
        /// this path.
        /// </summary>
        private void RetrieveText4MultiLanguage(MessageType messageType, string textNodeName, out string pDisplayText)
        {
            // IsNullOrWhiteSpace already covers null and empty names.
            if (String.IsNullOrEmpty(textNodeName) || string.IsNullOrWhiteSpace(textNodeName))
            {
                pDisplayText = string.Empty;
                return;
            }

            pDisplayText = string.Empty;
            const string LanguageFileName = "PlatformPowerMgmt.xml";
            try
            {
                // A new resource object is created for each lookup, so nothing is cached between
                // calls.
                MultiLanguageResource msgRes = new MultiLanguageResource(this, "languageXmlDataProvider", LanguageFileName);
                msgRes.GetString(messageType, textNodeName, out pDisplayText);
            }
            catch
            {
                pDisplayText = string.Empty;
            }
        }
        #endregion
    }
}
