/*
 * Backs the personal-info settings view for the signed-in user. On load it fetches the user's
 * profile and spreads it over separate bound properties, and it keeps the department Id aside for
 * later edits. Phone, password and profile edits each open a modal window owned by the view's
 * window. The password and profile edits post their results asynchronously and marshal the reply
 * back to the UI thread. A head-photo change previews the chosen file, uploads it in pieces on a
 * background task, then posts the server path, and reverts the photo on failure. The loaded
 * command must run before the others, since they rely on the view and spinner it stores.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.PersonalInfo;
using Quabetor.HttpRequest.Models.Upload;
using Quabetor.Modules.Setting.Views;
using Microsoft.Win32;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.Setting.ViewModels
{
    public class UCPersonalInfoViewModel : ViewModelBase
    {
        private UCPersonalInfo ucPersonalInfo;
        private IxroVoSprocketProgressBar ixrovoProgressBar;
        /// <summary>
        /// Head photo saved before a change so the last step of Upload can restore it when the
        /// upload or the photo update fails.
        /// </summary>
        private string oldHeadPhoto;
        /// <summary>
        /// Department Id from the last load or successful edit; it is not bound, and it only seeds
        /// EditPersonalInfoWindow so the current department can be preselected.
        /// </summary>
        private string departmentId;

        #region 绑定属性

        private string headPhoto;
        /// <summary>
        /// Bound to the view's photo; it holds either the server value from LoadTeacherInfo or a
        /// local file path while a new photo is being uploaded.
        /// </summary>
        public string HeadPhoto
        {
            get { return headPhoto; }
            set
            {
                headPhoto = value;
                RaisePropertyChanged("HeadPhoto");
            }
        }

        private string teacherName;
        public string TeacherName
        {
            get { return teacherName; }
            set
            {
                teacherName = value;
                RaisePropertyChanged("TeacherName");
            }
        }

        private string sex;
        public string Sex
        {
            get { return sex; }
            set
            {
                sex = value;
                RaisePropertyChanged("Sex");
            }
        }

        private string departmentName;
        public string DepartmentName
        {
            get { return departmentName; }
            set
            {
                departmentName = value;
                RaisePropertyChanged("DepartmentName");
            }
        }

        private string roleName;
        public string RoleName
        {
            get { return roleName; }
            set
            {
                roleName = value;
                RaisePropertyChanged("RoleName");
            }
        }

        private string phoneNumber;
        public string PhoneNumber
        {
            get { return phoneNumber; }
            set
            {
                phoneNumber = value;
                RaisePropertyChanged("PhoneNumber");
            }
        }

        #endregion

        #region Command

        public ICommand UCPersonalInfoLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    // The command parameter must be the UCPersonalInfo view, or the cast throws;
                    // every later command uses this field for the dialog owner and for
                    // dispatching.
                    ucPersonalInfo = (UCPersonalInfo)x;
                    ixrovoProgressBar = (IxroVoSprocketProgressBar)ucPersonalInfo.FindName("ixrovoProgressBar");

                    LoadTeacherInfo();
                });
            }
        }

        public ICommand ChangeHeaderPhotoCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Multiselect = false;
                    openFileDialog.Filter = ConfigBase.ImageFilter;
                    // No loaded-data check is needed here because the photo is a plain string
                    // property.
                    if (openFileDialog.ShowDialog().Value)
                    {
                        // The backing field is read so the value shown before the change is kept;
                        // HeadPhoto is then set to the local path to preview it during the upload.
                        oldHeadPhoto = headPhoto;
                        HeadPhoto = openFileDialog.FileName;
                        Upload(openFileDialog.FileName);
                    }
                });

            }
        }

        public ICommand ChangePhoneCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    var updatePhoneWindow = new UpdatePhoneWindow();
                    updatePhoneWindow.Owner = Window.GetWindow(ucPersonalInfo);
                    if (updatePhoneWindow.ShowDialog().Value)
                    {
                        // Only the bound number is updated here; no request is sent from this
                        // command.
                        PhoneNumber = updatePhoneWindow.PhoneNumber;
                    }

                });
            }
        }

        public ICommand ChangePasswordCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    var updatePasswordWindow = new UpdatePasswordWindow();
                    updatePasswordWindow.Owner = Window.GetWindow(ucPersonalInfo);
                    if (updatePasswordWindow.ShowDialog().Value)
                    {
                        // The spinner stays visible until the reply arrives and is hidden on every
                        // path of the callback.
                        ixrovoProgressBar.Visibility = Visibility.Visible;

                        UpdatePasswordModel model = new UpdatePasswordModel()
                        {
                            UserId = ConfigBase.UserId,
                            OldPassword = MD5EncryptHelper.Encry(ConfigBase.UserPassword),
                            Password = updatePasswordWindow.Password
                        };

                        UpdatePasswordHandler handler = new UpdatePasswordHandler();
                        handler.PostWithJWTAsync(model, result =>
                        {
                            ucPersonalInfo.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                ixrovoProgressBar.Visibility = Visibility.Hidden;

                                if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
                                {
                                    // Data is deserialised into the E_UpdatePassword enum, and
                                    // only the 修改成功 member counts as success.
                                    var intResult = JsonHelper.ToObject<E_UpdatePassword>(result.Data.ToString());

                                    if (intResult == E_UpdatePassword.修改成功)
                                    {
                                        // After a successful change the application shuts down
                                        // once the user clicks OK, so that the user has to start
                                        // it again and log in with the new password.
                                        if (IxroVoMessageBox.Show(Window.GetWindow(ucPersonalInfo), "密码修改成功，请重新打开软件登录", string.Empty,
                                        IxroVoMessageBoxButton.OK, IxroVoMessageBoxImage.Information) == IxroVoMessageBoxResult.OK)
                                        {
                                            Application.Current.Shutdown();
                                        }
                                    }
                                    else
                                    {
                                        // Any other enum value is shown to the user by its member
                                        // name through ToString.
                                        IxroVoMessageBox.Show(Window.GetWindow(ucPersonalInfo), intResult.ToString());
                                    }

                                }
                                else
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucPersonalInfo), "修改失败");
                                }
                            }));
                        });

                    }
                });
            }
        }

        public ICommand EditCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The window is seeded with the current name, sex and department Id, which is
                    // why departmentId is kept in sync below.
                    EditPersonalInfoWindow editWindow = new EditPersonalInfoWindow(teacherName, sex, departmentId);
                    editWindow.Owner = Window.GetWindow(ucPersonalInfo);
                    if (editWindow.ShowDialog().Value)
                    {
                        ixrovoProgressBar.Visibility = Visibility.Visible;

                        // The model is built from the window before sending; the same values are
                        // copied into the bound properties only after the server confirms.
                        UpdatePersonalModel model = new UpdatePersonalModel()
                        {
                            DepartmentId = editWindow.Department.Id,
                            Id = ConfigBase.UserId,
                            Sex = editWindow.Sex,
                            TeacherName = editWindow.TeacherName
                        };

                        UpdatePersonalInfoHandler handler = new UpdatePersonalInfoHandler();
                        handler.PostWithJWTAsync(model, result =>
                        {
                            ucPersonalInfo.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
                                {
                                    // A success status alone is not enough; Data must also convert
                                    // to true before the local fields change.
                                    bool isSuccess = Convert.ToBoolean(result.Data);
                                    if (isSuccess)
                                    {
                                        TeacherName = model.TeacherName;
                                        Sex = model.Sex;
                                        // Both the Id and the display name are taken from the
                                        // window's chosen department, so the next edit opens with
                                        // this department.
                                        departmentId = editWindow.Department.Id;
                                        DepartmentName = editWindow.Department.DicName;

                                        IxroVoMessageBox.Show(Window.GetWindow(ucPersonalInfo), "修改成功");
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucPersonalInfo), "修改失败");
                                    }
                                }
                                else
                                {
                                    IxroVoMessageBox.Show(Window.GetWindow(ucPersonalInfo), "修改失败");
                                }

                                // The spinner is hidden after every outcome, once the message box
                                // has been dismissed.
                                ixrovoProgressBar.Visibility = Visibility.Hidden;
                            }));
                        });

                    }
                });
            }
        }

        #endregion

        #region Method

        private void LoadTeacherInfo()
        {
            GetPersonalInfoHandler handler = new GetPersonalInfoHandler(ConfigBase.UserId);
            // The reply is marshalled to the UI thread with BeginInvoke before any bound property
            // is set.
            handler.GetWithJWTAsync(result =>
            {
                ucPersonalInfo.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (result != null && result.ResponseStatus == (int)ResponseStatusCode.Success)
                    {
                        var responseModel = JsonHelper.ToObject<PersonalModel>(result.Data.ToString());

                        HeadPhoto = responseModel.HeadPhoto;
                        TeacherName = responseModel.TeacherName;
                        Sex = responseModel.Sex;
                        DepartmentName = responseModel.DepartmentName;
                        RoleName = responseModel.RoleName;
                        PhoneNumber = responseModel.Phone;
                        // The department Id is kept only in the field, for seeding later profile
                        // edits.
                        departmentId = responseModel.DepartmentId;
                        // The spinner is hidden inside the success branch.
                        ixrovoProgressBar.Visibility = Visibility.Hidden;
                    }
                }));
            });
        }

        /// <summary>
        /// Same three-step chain as the school logo upload. A background chunked upload to the
        /// teacher-photo folder returns the server path or an empty string. A photo-update request
        /// turns that into a bool. A UI-thread step reports the result and hides the progress bar.
        /// </summary>
        private void Upload(string localFilePath)
        {
            ucPersonalInfo.cpBar.Visibility = Visibility.Visible;

            Task.Factory.StartNew(() =>
            {
                string guid = Guid.NewGuid().ToString();
                // The upload name is a new GUID plus the local file's extension, e.g.
                // "D:\me\face.jpg" gives "<guid>.jpg" under PathTeacherPhoto.
                string extLoad = localFilePath.Substring(localFilePath.LastIndexOf("."));
                string fileName = guid + extLoad;

                string serverFile = ConfigBase.SoftConfigInfo.PathTeacherPhoto + fileName;
                FileSplit fileSplit = new FileSplit(localFilePath);//实例化分段上传Helper
                long fileSize = fileSplit.FileSize;
                int uploadedSize = 0;
                bool isSuccess = true;

                try
                {
                    while (uploadedSize < fileSize)//上传未完成
                    {
                        // The last-piece flag is 1 once the current offset plus PieceSize reaches
                        // the file size; for a 150-byte file and 100-byte pieces, offset 0 sends 0
                        // and offset 100 sends 1.
                        var handler = new UploadCarveFileHandler(serverFile, uploadedSize, (uploadedSize + fileSplit.PieceSize < fileSize) ? 0 : 1, 1);
                        var pieceData = fileSplit.GetPieceByOffset(uploadedSize);
                        HttpResponseModel responseModel = handler.PostFile(pieceData, Path.GetFileName(localFilePath));//上传当前分片数据
                        if (responseModel != null && responseModel.ResponseStatus == (int)ResponseStatusCode.Success)
                        {
                            //上传成功
                            var fileRes = JsonHelper.ToObject<FileResponseModel>(responseModel.Data.ToString());
                            // The loop continues from the server-reported StartOffset, and ends
                            // when that offset reaches fileSize.
                            uploadedSize = fileRes.StartOffset;//更新断点位置
                            ucPersonalInfo.Dispatcher.Invoke(new Action(() =>
                            {
                                // Dispatcher.Invoke runs synchronously, so the percent, e.g. 100 *
                                // 100.0 / 150 ≈ 66.7, is shown before the next piece is read.
                                ucPersonalInfo.cpBar.SetPercent(uploadedSize * 100.0 / fileSize);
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
                    // Any exception in the loop, including one from reading the file, is logged
                    // and turned into the empty-path failure result.
                    isSuccess = false;
                }

                return isSuccess ? serverFile : string.Empty;

            }).ContinueWith(t =>
            {
                // An empty path means the upload failed, so the photo update is skipped.
                if (string.IsNullOrEmpty(t.Result))
                {
                    return false;
                }

                UpdatePersonalPhotoModel model = new UpdatePersonalPhotoModel()
                {
                    UserId = ConfigBase.UserId,
                    PhotoPath = t.Result
                };

                // This runs synchronously on the continuation's thread; success again needs both
                // the status and Data converting to true.
                HttpResponseModel responseModel = new UpdatePersonalPhotoHandler().PostWithJWT(model);

                return responseModel != null && responseModel.ResponseStatus == (int)ResponseStatusCode.Success && Convert.ToBoolean(responseModel.Data);
            }).ContinueWith(t =>
            {
                ucPersonalInfo.Dispatcher.Invoke(new Action(() =>
                {
                    if (t.Result)
                    {
                        IxroVoMessageBox.Show(Window.GetWindow(ucPersonalInfo), "更换头像成功");
                    }
                    else
                    {
                        // On any failure the photo shown before the change is restored.
                        HeadPhoto = oldHeadPhoto;
                        IxroVoMessageBox.Show(Window.GetWindow(ucPersonalInfo), "更换头像失败");
                    }

                    ucPersonalInfo.cpBar.Visibility = Visibility.Hidden;
                }));
            });
        }

        #endregion

    }
}
