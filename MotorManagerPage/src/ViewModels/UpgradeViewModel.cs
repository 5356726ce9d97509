/*
 * A WPF view model for a page with two upgrade tabs: one for the current device's data-link
 * firmware and one for the checked Esc channels listed in UpgradeList. On each tab, the upload
 * command runs GetUpdateVersions. It unpacks a chosen archive and reads the archive's SQLite
 * settings database for versions that match a device type and hardware version. It keeps only the
 * versions also listed in the archive's INI file and remembers the database path. The start
 * command then hands that path and the selected version to DatalinkProtocol.Instance.doInfo
 * through doTaskCmd. Both tabs share IsUploading, which blocks scans and new upgrades while set.
 * Protocol callbacks reach bound properties through the WPF dispatcher.
 */
using LayUI.Wpf.Global;
using Layui.Core.AppHelper;
using Layui.Core.Base;
using Layui.Core.Common;
using Layui.Core.Common.CommonBase;
using Layui.Core.Common.CommonDeviceHid.Enum;
using MotorManagerPage.Model;
using Prism.Commands;
using Prism.Ioc;
using Prism.Regions;
using SciChart.Core.Extensions;
using SF.Common;
using SF.Common.CommonDevice;
using SF.Common.CommonDevice.EntityOut;
using SF.CommonDevice;
using SharpCompress.Archives;
using SharpCompress.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;

namespace MotorManagerPage.ViewModels
{
    public class UpgradeViewModel : LayuiViewModelBase
    {
        /// <summary>
        /// Read from the DeviceManager singleton on every access and raises no change notification,
        /// so bindings to it are not refreshed when the device changes.
        /// </summary>
        public Device CurrentDevice => DeviceManager.Instance.CurrentDevice;

        /// <summary>
        /// Scans replace this collection instead of clearing it. The setter raises the change, so
        /// the bound grid switches to the new instance.
        /// </summary>
        public ObservableCollection<ElectricalUpgrade> UpgradeList
        {
            get => _UpgradeList;
            set => SetProperty(ref _UpgradeList, value);
        }
        private int _DataLinkStatus;
        /// <summary>
        /// Holds the step value the protocol reports on the data-link tab. It is reset to 1 when a
        /// scan finishes or an upgrade starts.
        /// </summary>
        public int DataLinkStatus { get { return _DataLinkStatus; } set { _DataLinkStatus = value; RaisePropertyChanged(); } }

        private int _UpgradeProgress;
        /// <summary>
        /// Progress callbacks only write here when their value is above zero, so a report of 0
        /// leaves the last shown percentage in place.
        /// </summary>
        public int UpgradeProgress { get { return _UpgradeProgress; } set { _UpgradeProgress = value; RaisePropertyChanged(); } }

        private string _UpgradeState;
        public string UpgradeState { get { return _UpgradeState; } set { _UpgradeState = value; RaisePropertyChanged(); } }

        private bool _isSelectAll;
        /// <summary>
        /// Bound to the select-all box. CheckBoxAllCommand copies its value to every row, and
        /// CheckBoxCommand recomputes it after each single toggle.
        /// </summary>
        public bool IsSelectAll
        {
            get => _isSelectAll;
            set
            {
                SetProperty(ref _isSelectAll, value);
            }
        }

        private bool _isUploading = false;
        public bool IsUploading
        {
            get => _isUploading;
            set
            {
                SetProperty(ref _isUploading, value);
                // Mirrors the flag into the protocol singleton, so IsNotAllowPage is true exactly
                // while an upgrade task of either tab is running.
                DatalinkProtocol.Instance.IsNotAllowPage = value;
            }
        }


        private string _UpgradeVerSelect_1DataLink;
        /// <summary>
        /// This field does two jobs: it shows "current version" text after a load or scan, or it
        /// holds a version picked from UpgradeVers_1DataLink. ExecuteStartUpgradeCommand1 tells
        /// these apart by checking list membership.
        /// </summary>
        public string UpgradeVerSelect_1DataLink { get { return _UpgradeVerSelect_1DataLink; } set { _UpgradeVerSelect_1DataLink = value; RaisePropertyChanged(); } }

        private ObservableCollection<string> _UpgradeVers_1DataLink;
        public ObservableCollection<string> UpgradeVers_1DataLink { get { return _UpgradeVers_1DataLink; } set { _UpgradeVers_1DataLink = value; RaisePropertyChanged(); } }

        private string _UpgradeVerSelect_2Esc;
        public string UpgradeVerSelect_2Esc { get { return _UpgradeVerSelect_2Esc; } set { _UpgradeVerSelect_2Esc = value; RaisePropertyChanged(); } }

        private ObservableCollection<string> _UpgradeVers_2Esc;
        public ObservableCollection<string> UpgradeVers_2Esc { get { return _UpgradeVers_2Esc; } set { _UpgradeVers_2Esc = value; RaisePropertyChanged(); } }

        /// <summary>
        /// Path of the settings database from the last package of each kind that passed every
        /// check. Failed loads and scans leave the previous path in place.
        /// </summary>
        string _fileNameEsc = "";
        string _fileNameDataLink = "";

        /// <summary>
        /// Written at the start of every GetUpdateVersions call by either branch, before any later
        /// check can fail. They drive both the SQL filter and the INI section name.
        /// </summary>
        private string Update_Controller { get; set; }
        private string Update_Hardwareversion { get; set; }
        // The device type and hardware version that the loaded controller package was chosen for;
        // loading a data-link package changes the two above but not these.
        private string UpdateEsc_Controller { get; set; }
        private string UpdateEsc_Hardwareversion { get; set; }

        public ObservableCollection<ElectricalUpgrade> _UpgradeList = new ObservableCollection<ElectricalUpgrade>();
        public UpgradeViewModel(IContainerExtension container) : base(container)
        {
        }
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
        }
        /// <summary>
        /// The data-link selection first shows the current firmware text and is then replaced by
        /// the last stored version, if any. Both lists are assigned by reference from
        /// DeviceSettingVer, so the later Clear calls on them also empty those device-side
        /// collections.
        /// </summary>
        public override void ExecuteLoadedCommand()
        {
            base.ExecuteLoadedCommand();
            UpgradeVerSelect_1DataLink = $"{language.GetValue("当前版本")}{DeviceManager.Instance.CurrentDevice.VersionFirmware}";
            UpgradeVers_1DataLink = DeviceManager.Instance.CurrentDevice.DeviceSettingVer.Vers_1DataLink;
            // The last entry becomes the default selection; for a list [a, b, c], c is selected.
            if (UpgradeVers_1DataLink.Count > 0)
            {
                UpgradeVerSelect_1DataLink = UpgradeVers_1DataLink[UpgradeVers_1DataLink.Count - 1];
            }

            UpgradeVers_2Esc = DeviceManager.Instance.CurrentDevice.DeviceSettingVer.Vers_2Esc;
            if (UpgradeVers_2Esc.Count > 0)
            {
                UpgradeVerSelect_2Esc = UpgradeVers_2Esc[UpgradeVers_2Esc.Count - 1];
            }
        }
        public override void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback)
        {
            base.ConfirmNavigationRequest(navigationContext, continuationCallback);
        }
        public override void OnNavigatedFrom(NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            // Leaving the page drops the Esc information gathered by the last scan; the
            // null-conditional call skips a device with no DeviceInfos.
            DeviceManager.Instance.CurrentDevice.DeviceInfos?.Clear();
        }

        /// <summary>
        /// Besides choosing the branch, the value's ToString names the extraction subfolder, "Esc"
        /// or "DataLink".
        /// </summary>
        public enum UpgradeType
        {
            Esc,
            DataLink
        }
        /// <summary>
        /// Compared against the lowercased extension, so a file ending in .ZIP is accepted too.
        /// </summary>
        private static readonly string[] SupportedExtensions = { ".zip", ".rar", ".7z" };
        /// <summary>
        /// Lets the user pick an upgrade archive for either the data-link unit or the checked
        /// controllers, unpacks it, and fills the version list for that tab. Every failure ends
        /// with the list left empty; an exception is shown as a warning.
        /// </summary>
        public void GetUpdateVersions(UpgradeType upgradeType)
        {
            try
            {
                if (upgradeType == UpgradeType.Esc)
                {
                    UpgradeVers_2Esc?.Clear();
                    UpgradeVerSelect_2Esc = "";
                    var tps = UpgradeList.Where(t => t.IsChecked).ToList();
                    if (!tps.Any()) { LayMessage.Warning($"{language.GetValue("请选择电调")}"); return; }
                    // All checked rows must share one device type; two rows of type A and one of
                    // type B give a distinct count of 2, so the load stops with a warning.
                    if (tps.Select(t => t.DeviceTypeName).Distinct().Count() != 1) { LayMessage.Warning($"{language.GetValue("请选择设备类型一致的电调")}"); return; }
                    if (tps.Select(t => t.HardwareVersion).Distinct().Count() != 1) { LayMessage.Warning($"{language.GetValue("请选择硬件版本一致的电调")}"); return; }
                    string DeviceTypeName = tps.First().DeviceTypeName;
                    string HardwareVersion = tps.First().HardwareVersion;
                    // Picks the most common non-empty firmware version among checked rows,
                    // breaking ties by the earliest row. For rows v1, v2, v2, v1 both groups count
                    // 2, and v1 wins because its first row has index 0.
                    string FirmwareVersion_Before = tps.Where(t => !string.IsNullOrEmpty(t.FirmwareVersion)).GroupBy(t => t.FirmwareVersion).OrderByDescending(g => g.Count()).ThenBy(g => tps.IndexOf(g.First())).FirstOrDefault()?.Key;
                    // Rows that differ from the majority version only get a note in Info; loading
                    // continues for all checked rows.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        foreach (var item in tps)
                        {
                            if (item.FirmwareVersion != FirmwareVersion_Before)
                            {
                                item.Info = $"{language.GetValue("此电调固件版本不一致")}";
                            }
                        }
                    });
                    Update_Controller = DeviceTypeName;
                    Update_Hardwareversion = HardwareVersion;
                }
                else if (upgradeType == UpgradeType.DataLink)
                {
                    UpgradeVers_1DataLink?.Clear();
                    UpgradeVerSelect_1DataLink = "";
                    // The data-link tab takes the device type and hardware version from the
                    // connected device rather than from any grid row.
                    var deviceTypeName = DeviceManager.Instance.CurrentDevice.DeviceTypeName;
                    var versionHardware = DeviceManager.Instance.CurrentDevice.VersionHardware;
                    Update_Controller = deviceTypeName;
                    Update_Hardwareversion = versionHardware;
                }
                var fileDialog = new Microsoft.Win32.OpenFileDialog
                {
                    Filter = "压缩文件|*.zip;*.rar;*.7z|所有文件|*.*",
                    Title = $"{language.GetValue("选择升级压缩包")}"
                };
                // A cancelled dialog returns with the tab's list and selection already cleared
                // above.
                if (fileDialog.ShowDialog() != true)
                {
                    return;
                }
                var path = fileDialog.FileName;
                // Each kind of package is unpacked into its own fixed folder. ExtractPackage deletes
                // and recreates it first, so files left over from an earlier package of that kind
                // can never be found by the searches below, and the other kind's package stays.
                string targetPath = Path.Combine(@"C:\DataLinkUpdateESCPackage", upgradeType.ToString());
                string extension = Path.GetExtension(path).ToLower();
                if (!SupportedExtensions.Contains(extension))
                {
                    LayMessage.Warning($"{language.GetValue("不支持的压缩格式")}");
                    return;
                }
                ExtractPackage(path, targetPath);

                // Start empty so that the length check below fails cleanly when no file search was
                // run.
                string[] checkdb3 = new string[] { };
                string[] checkini = new string[] { };
                if (upgradeType == UpgradeType.Esc)
                {
                    // Searching all subfolders finds the files wherever the archive placed them;
                    // if several match, the first one returned is used.
                    checkdb3 = Directory.GetFiles(targetPath, "AIRCRAFT_ESC_settings.db3", SearchOption.AllDirectories);
                    checkini = Directory.GetFiles(targetPath, "AIRCRAFT_ESC_version_control.ini", SearchOption.AllDirectories);
                }
                else if (upgradeType == UpgradeType.DataLink)
                {
                    checkdb3 = Directory.GetFiles(targetPath, "LCD_settings.db3", SearchOption.AllDirectories);
                    checkini = Directory.GetFiles(targetPath, "LCD_version_control.ini", SearchOption.AllDirectories);
                }

                if (checkdb3.Length == 0 || checkini.Length == 0)
                {
                    LayMessage.Warning($"{language.GetValue("请选择正确的升级文件")}");
                    return;
                }
                string check_settings_db3 = checkdb3[0];
                string check_settings_ini = checkini[0];

                // Checked after extraction, so a device with no type or hardware version still has
                // its package unpacked before the warning.
                if (Update_Controller.IsNullOrEmpty() || Update_Hardwareversion.IsNullOrEmpty())
                {
                    LayMessage.Warning($"{language.GetValue("未知的设备类型和硬件版本")}");
                    return;
                }
                var connectionString = $"data source={check_settings_db3};Version=3;";
                SQLiteHelper sqlhelper = new SQLiteHelper(connectionString);
                // Returns the software rows whose controller name equals the hardware version and
                // whose splash title equals the device type. The WHERE tests on b and c drop rows
                // with no join partner. Each single quote is doubled so that a value such as O'X
                // becomes 'O''X' inside the literal.
                var cmd = $"SELECT a.key, a.version FROM software a left join controller b on a.controller_key=b.key left join splash c on b.splash_key=c.key WHERE c.title = '{Update_Controller.Replace("'", "''")}' AND b.name = '{Update_Hardwareversion.Replace("'", "''")}'";
                DataTable versions = sqlhelper.ExecuteQueryTable(cmd);
                sqlhelper.Dispose();
                // When no row matches, the path fields keep their earlier values. The version list
                // stays empty, so neither start command accepts a selection from it.
                if (versions.Rows.Count == 0)
                {
                    LayMessage.Warning($"{language.GetValue("请选择正确的升级文件")}");
                    return;
                }
                // Each upgrade path takes its own package's settings database path as its file
                // parameter; the INI file is used only to filter the offered versions.
                if (upgradeType == UpgradeType.Esc)
                {
                    // The Esc copies are taken here so that a data-link load afterwards cannot
                    // change which device type and hardware version the Esc upgrade sends.
                    _fileNameEsc = check_settings_db3;
                    UpdateEsc_Controller = Update_Controller;
                    UpdateEsc_Hardwareversion = Update_Hardwareversion;
                }
                else
                {
                    _fileNameDataLink = check_settings_db3;
                }
                // 获取 DataTable 中所有非空的 version 值
                var versionsInDataTable = versions.AsEnumerable()
                                                    .Where(row => !row.IsNull(1) && !string.IsNullOrEmpty(row[1]?.ToString()))
                                                    .Select(row => row[1].ToString())
                                                    .ToList();

                // 配置文件保存的位置
                IniFileHelper verinifile = new IniFileHelper(check_settings_ini);

                // Collected in INI order; entries missing from the file add empty strings, which
                // the intersection below removes.
                List<string> versionsInIni = new List<string>();
                // 从 INI 文件中提取所有版本
                string section = $"{Update_Controller} {Update_Hardwareversion}";
                // A missing or zero batch count skips the loop. The intersection is then empty and
                // the list ends up empty without any warning.
                int batchCount = verinifile.ReadInteger(section, "batch", 0); // 读取版本的批次数
                // Batches are read from the highest number down. With batch=2, versionnum2=1 and
                // versionnum1=2, the order is version2_1, version1_1, version1_2.
                for (int b = batchCount; b > 0; b--)
                {
                    int versionNum = verinifile.ReadInteger(section, $"versionnum{b}", 0);// 获取当前批次的版本号的个数
                    for (int i = 1; i <= versionNum; i++)
                    {
                        string version = verinifile.ReadString(section, $"version{b}_{i}", "");// 获取当前批次的版本号
                        versionsInIni.Add(version);
                    }
                }

                // Intersect keeps the database order and spelling, removes duplicates and ignores
                // case. Database [1.0, 1.1, 1.2] and INI [1.2, 1.0] give [1.0, 1.2], and 1.2
                // becomes the default selection below.
                List<string> commonVersions = versionsInDataTable.Intersect(versionsInIni, StringComparer.OrdinalIgnoreCase).ToList();
                if (upgradeType == UpgradeType.Esc)
                {
                    // A new collection replaces the one cleared at the start, and its last entry
                    // is preselected.
                    UpgradeVers_2Esc = new ObservableCollection<string>(commonVersions);
                    if (UpgradeVers_2Esc.Count > 0)
                    {
                        UpgradeVerSelect_2Esc = UpgradeVers_2Esc[UpgradeVers_2Esc.Count - 1];
                    }
                }
                else if (upgradeType == UpgradeType.DataLink)
                {
                    UpgradeVers_1DataLink = new ObservableCollection<string>(commonVersions);
                    if (UpgradeVers_1DataLink.Count > 0)
                    {
                        UpgradeVerSelect_1DataLink = UpgradeVers_1DataLink[UpgradeVers_1DataLink.Count - 1];
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from dialog, extraction, query or INI reading ends here with the
                // tab's list left cleared.
                LayMessage.Warning($"{language.GetValue("请选择正确的升级文件")}: {ex.Message}");
            }
            finally
            {
            }
        }

        /// <summary>
        /// Extracts an archive into a fresh folder, first deleting the whole existing tree of that
        /// folder recursively.
        /// </summary>
        private void ExtractPackage(string sourcePath, string targetPath)
        {
            if (!Directory.Exists(targetPath))
            {
                Directory.CreateDirectory(targetPath);
            }
            else
            {
                Directory.Delete(targetPath, true);
                Directory.CreateDirectory(targetPath);
            }

            // ArchiveFactory detects the archive format (zip, rar or 7z) from the file content, not
            // from the extension, which is checked earlier only to reject unsupported file types.
            using (var archive = ArchiveFactory.Open(sourcePath))
            {
                // ExtractFullPath keeps the archive's folder structure, which is why the searches
                // in GetUpdateVersions look through all subdirectories.
                archive.WriteToDirectory(targetPath, new ExtractionOptions()
                {
                    ExtractFullPath = true,
                    Overwrite = true
                });
            }
        }
        #region 第一个选项卡
        private DelegateCommand _UploadCommand1;
        public DelegateCommand UploadCommand1 => _UploadCommand1 ?? (_UploadCommand1 = new DelegateCommand(ExecuteUploadCommand1));
        void ExecuteUploadCommand1()
        {
            // Loads a package for the data-link tab.
            GetUpdateVersions(UpgradeType.DataLink);
        }
        private DelegateCommand _ScanCommand1;
        public DelegateCommand ScanCommand1 => _ScanCommand1 ?? (_ScanCommand1 = new DelegateCommand(ExecuteScanCommand1));
        void ExecuteScanCommand1()
        {
            // A scan is refused while either tab is upgrading, because the upgrade and the query
            // would both go through the protocol.
            if (IsUploading)
            {
                LayMessage.Warning($"{language.GetValue("请先升级完成")}");
                return;
            }
            // Clearing the list here means an old package's versions cannot be sent after a rescan
            // until a package is loaded again.
            UpgradeVers_1DataLink?.Clear();
            UpgradeVerSelect_1DataLink = "";
            doTaskCmd("扫描操作", async () =>
            {
                await DatalinkProtocol.Instance.doInfo(EnumTaskType.Query);
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    DataLinkStatus = 1;
                    UpgradeProgress = 0;
                    UpgradeState = "";
                    // After the query, the field shows the refreshed current firmware, which is
                    // not in the version list, so the start command rejects it.
                    UpgradeVerSelect_1DataLink = $"{language.GetValue("当前版本")}{DeviceManager.Instance.CurrentDevice.VersionFirmware}";
                });
            }, "", true);
        }
        private DelegateCommand _StartUpgradeCommand1;
        public DelegateCommand StartUpgradeCommand1 => _StartUpgradeCommand1 ?? (_StartUpgradeCommand1 = new DelegateCommand(ExecuteStartUpgradeCommand1));
        void ExecuteStartUpgradeCommand1()
        {
            // Only a version offered by a loaded package is sent; after a scan or a page load
            // without one, the field shows the current version and there is no file.
            if (_fileNameDataLink.IsNullOrEmpty() || UpgradeVers_1DataLink?.Contains(UpgradeVerSelect_1DataLink) != true)
            {
                LayMessage.Warning($"{language.GetValue("请选择一个固件")}");
                return;
            }
            if (IsUploading)
            {
                LayMessage.Warning($"{language.GetValue("请先升级完成")}");
                return;
            }
            // Set before the task is queued, so a second click is refused at once rather than
            // after the task begins.
            IsUploading = true;
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                DataLinkStatus = 1;
                UpgradeProgress = 0;
                UpgradeState = $"{language.GetValue("升级准备中")}";
            });
            doTaskCmd("升级操作", async () =>
            {
                try
                {
                    // The data-link unit is addressed as TapId 0, and param carries the settings
                    // database path of the loaded package.
                    await DatalinkProtocol.Instance.doInfo(EnumTaskType.Upgrad, new TaskParam()
                    {
                        TapId = 0,
                        targetversion = UpgradeVerSelect_1DataLink,
                        param = _fileNameDataLink
                    }, step: (message, step, process) =>
                    {
                        // BeginInvoke queues the UI update without waiting, so the protocol is not
                        // held up by the dispatcher; updates may still arrive after doInfo
                        // returns.
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            DataLinkStatus = step;
                            if (process > 0) UpgradeProgress = process;
                            UpgradeState = $"{language.GetValue(message)}";
                        }));
                    });
                }
                finally
                {
                    // Runs on success or exception, clearing IsNotAllowPage through the setter as
                    // well.
                    IsUploading = false;
                }
            }, "", false);
        }
        #endregion

        #region 第二个选项卡
        private DelegateCommand _UploadCommand2;
        public DelegateCommand UploadCommand2 => _UploadCommand2 ?? (_UploadCommand2 = new DelegateCommand(ExecuteUploadCommand2));
        void ExecuteUploadCommand2()
        {
            GetUpdateVersions(UpgradeType.Esc);
        }
        private DelegateCommand _ScanCommand2;
        public DelegateCommand ScanCommand2 => _ScanCommand2 ?? (_ScanCommand2 = new DelegateCommand(ExecuteScanCommand2));
        /// <summary>
        /// Rebuilds the Esc grid from a fresh query. Each status report rebuilds UpgradeList from
        /// DeviceInfos through GetItems, and the final callback fills in details and checks every
        /// matched row.
        /// </summary>
        void ExecuteScanCommand2()
        {
            if (IsUploading)
            {
                LayMessage.Warning($"{language.GetValue("请先升级完成")}");
                return;
            }
            UpgradeList = new ObservableCollection<ElectricalUpgrade>();
            DeviceManager.Instance.UpdateDeviceTapInit();
            UpgradeVers_2Esc?.Clear();
            UpgradeVerSelect_2Esc = "";
            doTaskCmd("扫描操作", async () =>
            {
                await DatalinkProtocol.Instance.doInfo(EnumTaskType.QueryEsc, null, status: (status) =>
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        GetItems();
                    });
                }, callback: () =>
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Rows are matched by ID to DeviceTapId, and infos without a row are
                        // skipped. Names here use DeviceTapId while GetItems uses DeviceTapNo, so
                        // a row's name can change when this runs.
                        foreach (var item in DeviceManager.Instance.CurrentDevice.DeviceInfos)
                        {
                            var tp = UpgradeList.FirstOrDefault(t => t.ID == item.DeviceTapId);
                            if (tp == null)
                            {
                                continue;
                            }
                            tp.IsChecked = true;
                            tp.Name = "ESC" + item.DeviceTapId.ToString();
                            tp.DeviceTypeName = item.DeviceTypeName;
                            tp.UniqueCode = item.UniqueCode.ToString();
                            tp.HardwareVersion = item.VersionHardware;
                            tp.FirmwareVersion = item.VersionFirmware;
                        }
                        IsSelectAll = true;
                    });
                });
            }, "", true);
        }
        private DelegateCommand _StartUpgradeCommand2;
        public DelegateCommand StartUpgradeCommand2 => _StartUpgradeCommand2 ?? (_StartUpgradeCommand2 = new DelegateCommand(ExecuteStartUpgradeCommand2));
        /// <summary>
        /// Checks run in this order: a version is selected, at least one row is checked, the first
        /// checked row has a non-zero ID, hardware versions match the loaded package, and no
        /// upgrade is running.
        /// </summary>
        void ExecuteStartUpgradeCommand2()
        {
            if (UpgradeVerSelect_2Esc.IsNullOrEmpty())
            {
                LayMessage.Warning($"{language.GetValue("请选择一个固件")}");
                return;
            }
            var taps = GetItemsChecked();
            if (taps.Count == 0)
            {
                LayMessage.Warning($"{language.GetValue("请选择电调")}");
                return;
            }
            // Only the first checked row is tested for ID 0; later rows with ID 0 are skipped by
            // the loops below.
            if (taps[0].ID == 0)
            {
                LayMessage.Warning($"{language.GetValue("这个通道没有使用")}");
                return;
            }
            foreach (var item in taps)
            {
                // Compared with the package's stored Esc hardware version, not
                // Update_Hardwareversion, so a data-link load in between has no effect.
                if (item.HardwareVersion != UpdateEsc_Hardwareversion)
                {
                    LayMessage.Warning($"{language.GetValue("请选择硬件版本一致的电调")}");
                    return;
                }
            }
            if (IsUploading)
            {
                LayMessage.Warning($"{language.GetValue("请先升级完成")}");
                return;
            }
            IsUploading = true;

            for (var i = 0; i < taps.Count; i++)
            {
                var item = taps[i];
                var tapId = item.ID;
                if (tapId == 0)
                {
                    continue;
                }
                // Every checked row is reset to state 1 with zero progress before the task starts,
                // so all of them show as waiting.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    var tp = UpgradeList.FirstOrDefault(t => t.ID == tapId);
                    tp.Progress = 0;
                    tp.Statu = 1;
                    tp.Info = $"{language.GetValue("升级准备中")}";
                });
            }
            // Unchecked rows are disabled during the run, and the finally block re-enables every
            // row.
            var unchecked_taps = UpgradeList.Where(t => !t.IsChecked);
            foreach (var item in unchecked_taps)
            {
                item.IsEnabled = false;
            }

            doTaskCmd("升级操作", async () =>
            {
                try
                {
                    // Taps are upgraded one at a time, in checked order. Each doInfo is awaited,
                    // and a 300 ms pause follows before the next tap.
                    foreach (var tap in taps)
                    {
                        var tapId = tap.ID;
                        if (tapId == 0)
                        {
                            continue;
                        }
                        var current = UpgradeList.FirstOrDefault(t => t.ID == tapId);
                        // IsChecked is read again when the task reaches each tap, so a checked row
                        // that is unchecked while earlier taps run is skipped.
                        if (current.IsChecked)
                        {
                            await DatalinkProtocol.Instance.doInfo(EnumTaskType.UpgradEsc, new TaskParam()
                            {
                                TapId = (byte)tapId,
                                Tap = DeviceManager.Instance.GetDeviceTap(tapId),
                                controller = UpdateEsc_Controller,
                                hardwareversion = UpdateEsc_Hardwareversion,
                                targetversion = UpgradeVerSelect_2Esc,
                                param = _fileNameEsc
                            }, step: (message, step, process) =>
                            {
                                // Updates the row of the tap captured for this iteration, waiting
                                // for the dispatcher before the protocol continues.
                                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                                {
                                    var tp = UpgradeList.FirstOrDefault(t => t.ID == tapId);
                                    if (process > 0) tp.Progress = process;
                                    tp.Statu = step;
                                    tp.Info = $"{language.GetValue(message)}";
                                });
                            });
                            Thread.Sleep(300);
                        }
                    }
                }
                finally
                {
                    IsUploading = false;
                    foreach (var item in UpgradeList)
                    {
                        item.IsEnabled = true;
                    }
                }
            }, "", false);
        }

        private DelegateCommand <ElectricalUpgrade> _CheckBoxCommand;
        /// <summary>
        /// After the toggle, IsSelectAll is true only when every row is checked. Three rows with
        /// two checked give false, and an empty list gives true because 0 equals 0.
        /// </summary>
        public DelegateCommand<ElectricalUpgrade> CheckBoxCommand => _CheckBoxCommand ?? (_CheckBoxCommand = new DelegateCommand<ElectricalUpgrade>(item =>
        {
            item.IsChecked = !item.IsChecked;
            if (UpgradeList.Where(t => t.IsChecked).Count() == UpgradeList.Count()) IsSelectAll = true;
            else IsSelectAll = false;
        }));

        private DelegateCommand _CheckBoxAllCommand;
        /// <summary>
        /// Relies on the binding having already written the box's new state into IsSelectAll before
        /// the command runs.
        /// </summary>
        public DelegateCommand CheckBoxAllCommand => _CheckBoxAllCommand ?? (_CheckBoxAllCommand = new DelegateCommand(() =>
        {
            foreach (var item in UpgradeList)
            {
                item.IsChecked = IsSelectAll;
            }
        }));
        //电调
        private List<ElectricalUpgrade> GetItemsChecked()
        {
            // Returns a snapshot, so rows checked or unchecked later do not change the list the
            // start command iterates.
            return UpgradeList.Where(t => t.IsChecked).ToList();
        }
        void GetItems()
        {
            // Replaces the grid with one row per DeviceInfos entry, skipping entries whose
            // DeviceTapNo converts to 0. Every rebuilt row starts with zero progress, state 0 and
            // an empty note.
            UpgradeList = new ObservableCollection<ElectricalUpgrade>();
            foreach (var item in DeviceManager.Instance.CurrentDevice.DeviceInfos)
            {
                if (iCommon.ConvertToIntSafe(item.DeviceTapNo) == 0)
                {
                    continue;
                }
                var tp = new ElectricalUpgrade();
                tp.ID = item.DeviceTapId;
                tp.Name = "ESC" + item.DeviceTapNo;
                tp.HardwareVersion = item.VersionHardware;
                tp.FirmwareVersion = item.VersionFirmware;
                tp.UniqueCode = item.UniqueCode;
                tp.Progress = 0;
                tp.Statu = 0;
                tp.Info = "";
                UpgradeList.Add(tp);
            }
        }
        #endregion
    }
}
