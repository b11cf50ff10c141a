/*
 * Backs the school-info settings view. On load it fetches the school record over HTTP and binds it
 * as SchoolInfo. Its commands let the user edit that record through modal dialogs or replace the
 * logo. The school and machine editors only copy the dialog's confirmed values into SchoolInfo; no
 * request is sent from here. A logo change previews the chosen file at once, uploads it in pieces
 * on a background task, then posts the server path as the new logo, and restores the previous logo
 * if any step fails. The loaded command must run first, because it stores the view and spinner
 * that the other members use.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.SchoolInfo;
using Quabetor.HttpRequest.Models.Upload;
using Quabetor.Modules.Setting.Views.SchoolInfo;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.Setting.ViewModels.SchoolInfo
{
    public class UCSchoolInfoViewModel : ViewModelBase
    {
        private UCSchoolInfo ucSchoolInfo;
        private IxroVoSprocketProgressBar ixrovoProgressBar;
        /// <summary>
        /// Logo value saved just before a change, so the final continuation in Upload can put it
        /// back when the upload or the logo update fails.
        /// </summary>
        private string oldLogo;

        #region 绑定属性

        private SchoolInfoModel schoolInfo;
        /// <summary>
        /// Stays null until LoadSchoolInfo succeeds; while it is null, the logo, school and machine
        /// commands leave it untouched.
        /// </summary>
        public SchoolInfoModel SchoolInfo
        {
            get { return schoolInfo; }
            set
            {
                schoolInfo = value;
                RaisePropertyChanged("SchoolInfo");
            }
        }
        #endregion

        #region Command

        public ICommand UCSchoolInfoLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The command parameter must be the UCSchoolInfo view itself, or this cast
                    // throws; Upload and the dialogs' Owner lookup depend on this field being set.
                    ucSchoolInfo = (UCSchoolInfo)x;
                    ixrovoProgressBar = (IxroVoSprocketProgressBar)ucSchoolInfo.FindName("ixrovoProgressBar");

                    LoadSchoolInfo();
                });
            }
        }

        public ICommand ChangeLogoCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Multiselect = false;
                    openFileDialog.Filter = ConfigBase.ImageFilter;
                    // SchoolInfo is checked first, so when nothing is loaded the file dialog is
                    // not even shown; ShowDialog().Value is true only when a file was confirmed.
                    if (SchoolInfo != null && openFileDialog.ShowDialog().Value)
                    {
                        // The old logo is saved before the binding switches to the local path, so
                        // the view previews the new image during the upload and can revert
                        // afterwards.
                        oldLogo = SchoolInfo.SchoolLogo;
                        SchoolInfo.SchoolLogo = openFileDialog.FileName;

                        Upload(openFileDialog.FileName);
                    }
                });

            }
        }

        public ICommand EditSchoolInfoCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    var updateSchoolWindow = new UpdateSchoolWindow();
                    updateSchoolWindow.Owner = Window.GetWindow(ucSchoolInfo);
                    // The dialog still opens when SchoolInfo is null, but its values are then
                    // dropped.
                    if (updateSchoolWindow.ShowDialog().Value && SchoolInfo != null)
                    {
                        var viewModel = updateSchoolWindow.DataContext as UpdateSchoolViewModel;
                        SchoolInfo.SchoolName = viewModel.SchoolName;
                        SchoolInfo.PresidentName = viewModel.PresidentName;
                        SchoolInfo.PhoneNumber = viewModel.PhoneNumber;
                        SchoolInfo.SchoolLevel = viewModel.SelectedSchoolLevel.DicName;
                        // The parts are joined with no separator: province "A", city "B", county
                        // "C" and detail "1 Road" give "ABC1 Road".
                        SchoolInfo.SchoolAddress = viewModel.SelectedProvince.DicName + viewModel.SelectedCity.DicName + viewModel.SelectedCounty.DicName + viewModel.SchoolAddress;
                    }

                });
            }
        }


        public ICommand EditMachineCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    var updateMachineWindow = new UpdateMachineWindow();
                    updateMachineWindow.Owner = Window.GetWindow(ucSchoolInfo);
                    if (updateMachineWindow.ShowDialog().Value && SchoolInfo != null)
                    {
                        var viewModel = updateMachineWindow.DataContext as UpdateMachineViewModel;

                        // When neither ring option is set, InRing keeps its previous value;
                        // OutRing below follows the same rule.
                        if (viewModel.InDefaultRing)
                        {
                            SchoolInfo.InRing = "默认";
                        }
                        else if (viewModel.InDiRing)
                        {
                            SchoolInfo.InRing = "滴声";
                        }

                        if (viewModel.OutDefaultRing)
                        {
                            SchoolInfo.OutRing = "默认";
                        }
                        else if (viewModel.OutDiRing)
                        {
                            SchoolInfo.OutRing = "滴声";
                        }

                        // Each time is the hour Id, a colon and the minute Id, so Ids "7" and "05"
                        // give "7:05"; EarliestOutTime takes EarliestInHour and EarliestMinute.
                        SchoolInfo.LastestInTime = viewModel.LastestInHour.Id + ":" + viewModel.LastestInMinute.Id;
                        SchoolInfo.EarliestOutTime = viewModel.EarliestInHour.Id + ":" + viewModel.EarliestMinute.Id;
                        SchoolInfo.OnTime = viewModel.OnHour.Id + ":" + viewModel.OnMinute.Id;
                        SchoolInfo.OffTime = viewModel.OffHour.Id + ":" + viewModel.OffMinute.Id;
                    }

                });
            }
        }

        #endregion

        #region Method

        private void LoadSchoolInfo()
        {
            GetSchoolInfoHandler handler = new GetSchoolInfoHandler(ConfigBase.SchoolId);
            handler.GetWithJWTAsync(result =>
            {
                // The HTTP callback may run off the UI thread, so bound properties and the spinner
                // are only touched through the view's Dispatcher.
                ucSchoolInfo.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
                    {
                        SchoolInfo = JsonHelper.ToObject<SchoolInfoModel>(result.Data.ToString());
                    }

                    // The spinner is hidden whether the request succeeded or not.
                    ixrovoProgressBar.Visibility = Visibility.Hidden;
                }));
            });
        }

        /// <summary>
        /// Runs three chained tasks: a background chunked upload that yields the server path or an
        /// empty string, a logo-update request that yields a bool, and a UI-thread step that
        /// reports the outcome. ContinueWith without options runs each step even when the previous
        /// one failed.
        /// </summary>
        private void Upload(string localFilePath)
        {
            ucSchoolInfo.cpBar.Visibility = Visibility.Visible;

            Task.Factory.StartNew(() =>
            {
                string guid = Guid.NewGuid().ToString();
                // The extension starts at the last dot, so "C:\img\logo.png" becomes ".png" and
                // the server file is named by a new GUID plus that extension.
                string extLoad = localFilePath.Substring(localFilePath.LastIndexOf("."));
                string fileName = guid + extLoad;

                string serverFile = ConfigBase.SoftConfigInfo.PathSchoolLogo + fileName;
                FileSplit fileSplit = new FileSplit(localFilePath);//实例化分段上传Helper
                long fileSize = fileSplit.FileSize;
                int uploadedSize = 0;
                bool isSuccess = true;

                try
                {
                    while (uploadedSize < fileSize)//上传未完成
                    {
                        // The fourth-from-last argument marks the last piece: with fileSize 250
                        // and PieceSize 100, offsets 0 and 100 send 0 and offset 200 sends 1,
                        // because 200 + 100 >= 250.
                        var handler = new UploadCarveFileHandler(serverFile, uploadedSize, (uploadedSize + fileSplit.PieceSize < fileSize) ? 0 : 1, 1);
                        var pieceData = fileSplit.GetPieceByOffset(uploadedSize);
                        HttpResponseModel responseModel = handler.PostFile(pieceData, Path.GetFileName(localFilePath));//上传当前分片数据
                        if (responseModel != null && responseModel.ResponseStatus == (int)ResponseStatusCode.Success)
                        {
                            //上传成功
                            var fileRes = JsonHelper.ToObject<FileResponseModel>(responseModel.Data.ToString());
                            // The next offset comes from the server's StartOffset rather than from
                            // adding PieceSize locally, so the loop resumes wherever the server
                            // says it stands.
                            uploadedSize = fileRes.StartOffset;//更新断点位置
                            ucSchoolInfo.Dispatcher.Invoke(new Action(() =>
                            {
                                // Invoke blocks until the bar is updated; for example, 100 of 250
                                // bytes shows 40 percent.
                                ucSchoolInfo.cpBar.SetPercent(uploadedSize * 100.0 / fileSize);
                            }));
                        }
                        else
                        {
                            //上传失败，中止循环
                            isSuccess = false;
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    isSuccess = false;
                }

                // An empty string tells the next step that the upload did not complete.
                return isSuccess ? serverFile : string.Empty;

            }).ContinueWith(t =>
            {
                if (string.IsNullOrEmpty(t.Result))
                {
                    return false;
                }

                Dictionary<string, string> dictionaryPara = new Dictionary<string, string>();
                dictionaryPara.Add("schoolId", ConfigBase.SchoolId);
                dictionaryPara.Add("logo", t.Result);

                HttpResponseModel responseModel = new UpdateSchoolLogoHandler().PostWithJWT(dictionaryPara);

                // Success needs both a success status and Data converting to true.
                return responseModel != null && responseModel.ResponseStatus == (int)ResponseStatusCode.Success && Convert.ToBoolean(responseModel.Data);
            }).ContinueWith(t =>
            {
                ucSchoolInfo.Dispatcher.Invoke(new Action(() =>
                {
                    if (t.Result)
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucSchoolInfo), "更换Logo成功");
                    }
                    else
                    {
                        // On any failure the previous logo value is restored before the message is
                        // shown.
                        SchoolInfo.SchoolLogo = oldLogo;
                        IxroVoMessageBox.Show(Window.GetWindow(ucSchoolInfo), "更换Logo失败");
                    }

                    ucSchoolInfo.cpBar.Visibility = Visibility.Hidden;
                }));
            });
        }

        #endregion

    }
}
