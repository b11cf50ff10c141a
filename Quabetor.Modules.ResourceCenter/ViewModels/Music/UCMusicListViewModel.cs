/*
 * Backs a WPF music list view. It pages through a server-side music library filtered by category
 * and search text, uploads local audio files in pieces and registers them, deletes entries, and
 * plays the selected track through a VLC media player. The view is bound once, through the loaded
 * command, which caches the view's controls and wires the combo-box, slider and pager events. It
 * then starts the chain that loads types, then the count, then a page, and creates the player.
 * Server calls run on background tasks, and changes to bound collections and controls are
 * marshalled back through the view's Dispatcher. The shared fields currentPageIndex, searchKey,
 * pageSize and the selected type feed each reload, so they must hold their new values before a
 * load task starts.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using IxroVo.ShareLibrary.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.HttpRequest.Models.Music;
using Quabetor.HttpRequest.Models.Upload;
using Quabetor.Modules.ResourceCenter.Views.Music;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Vlc.DotNet.Core;
using Vlc.DotNet.Core.Interops.Signatures;
using Vlc.DotNet.Wpf;

namespace Quabetor.Modules.ResourceCenter.ViewModels.Music
{
    public class UCMusicListViewModel : ViewModelBase
    {
        /// <summary>
        /// The view passed to the loaded command; every Dispatcher call and named-control lookup
        /// goes through it, so it must be set before any load or upload runs.
        /// </summary>
        private UCMusicList ucMusicList = null;
        private List<AddMusicModel> addMusicList = null;

        private IxroVoPageControl ixrovoPageControl = null;
        /// <summary>
        /// The VLC host whose MediaPlayer exists only after CreatePlayer finishes on a background
        /// task; commands and slider handlers reach the player through it.
        /// </summary>
        private VlcControl control = null;
        /// <summary>
        /// Set to true only at the end of the initial load chain, so page-change events raised
        /// during setup do not start a second load.
        /// </summary>
        private bool isLoaded = false;
        /// <summary>
        /// One-based page number; LoadMusicList turns it into a row range.
        /// </summary>
        private int currentPageIndex = 1;
        private string searchKey = string.Empty;
        private int pageSize = 20;
        private int totalCount = 100;
        private IxroVoSprocketProgressBar ixrovoProgressBar = null;
        private IxroVoSprocketProgressBar pbPlay = null;
        private TemplateWindow templateWindow = null;
        /// <summary>
        /// True while the slider thumb is held, so TimeChanged stops moving the slider under the
        /// user's drag.
        /// </summary>
        private bool isMouseDown = false;

        #region 属性
        private ObservableCollection<MusicModel> musicList = null;

        public ObservableCollection<MusicModel> MusicList
        {
            get
            {
                if (musicList == null)
                {
                    musicList = new ObservableCollection<MusicModel>();
                }
                return musicList;
            }
        }

        private MusicModel selectedMusicModel = null;
        //当前播放的音乐路径，暂停后再播放时据此判断是否续播
        private string playingMusicPath = null;

        public MusicModel SelectedMusicModel
        {
            get { return selectedMusicModel; }
            set
            {
                selectedMusicModel = value;
                RaisePropertyChanged("SelectedMusicModel");
            }
        }


        private ObservableCollection<MusicMenuModel> musicTypeList = null;

        public ObservableCollection<MusicMenuModel> MusicTypeList
        {
            get
            {
                if (musicTypeList == null)
                {
                    musicTypeList = new ObservableCollection<MusicMenuModel>();
                }
                return musicTypeList;
            }
        }

        private MusicMenuModel selectedMusicTypeModel = null;
        /// <summary>
        /// Snapshot of the selected type taken when the category drop-down opens, compared on close
        /// to detect a real change.
        /// </summary>
        private MusicMenuModel menu = null;
        public MusicMenuModel SelectedMusicTypeModel
        {
            get
            {
                return selectedMusicTypeModel;
            }
            set
            {
                selectedMusicTypeModel = value;
                RaisePropertyChanged("SelectedMusicTypeModel");
            }
        }

        public string SearchKey
        {
            get { return searchKey; }
            set
            {
                searchKey = value;
                RaisePropertyChanged("SearchKey");
                // Clearing the search text reloads at once from page one; non-empty text waits for
                // SearchCommand.
                if (string.IsNullOrWhiteSpace(searchKey))
                {
                    currentPageIndex = 1;
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    // Count is loaded before the page so the pager sees the new total, and the
                    // progress bar is hidden only after both finish.
                    Task.Factory.StartNew(() =>
                    {
                        LoadMusicTotalNum();
                    }).ContinueWith(t =>
                    {
                        LoadMusicList();
                    }).ContinueWith(t =>
                    {
                        ucMusicList.Dispatcher.Invoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Hidden;
                        }));
                    });
                }
            }
        }

        public int PageSize
        {
            get { return pageSize; }
            set
            {
                pageSize = value;
                RaisePropertyChanged("PageSize");
            }
        }

        public int TotalCount
        {
            get { return totalCount; }
            set
            {
                totalCount = value;
                RaisePropertyChanged("TotalCount");
            }
        }
        #endregion

        #region 命令
        public ICommand UCMusicListLoadedCommand
        {
            get
            {
                return new RelayCommand<Object>((x) =>
                {
                    // Guards against re-running setup when the control raises Loaded again, for
                    // example after being re-shown.
                    if (!isLoaded)
                    {
                        ucMusicList = (UCMusicList)x;
                        // Controls are found by name on the passed view, so the argument must be a
                        // UCMusicList carrying these named elements.
                        ixrovoPageControl = (IxroVoPageControl)ucMusicList.FindName("ixrovoPageControl");
                        ixrovoPageControl.PageChanged += new IxroVoPageControl.PageChangedEventHandler(ixrovoPageControl_PageChanged);
                        ixrovoProgressBar = (IxroVoSprocketProgressBar)ucMusicList.FindName("ixrovoProgressBar");
                        pbPlay = (IxroVoSprocketProgressBar)ucMusicList.FindName("pbPlay");
                        ucMusicList.cBoxClassify.DropDownOpened += CBoxClassify_DropDownOpened;
                        ucMusicList.cBoxClassify.DropDownClosed += CBoxClassify_DropDownClosed;
                        ucMusicList.sliderPlay.PreviewMouseLeftButtonDown += SliderPlay_PreviewMouseLeftButtonDown;
                        ucMusicList.sliderPlay.PreviewMouseLeftButtonUp += SliderPlay_PreviewMouseLeftButtonUp;
                        // Init starts the data chain and InitVlcControl starts player creation;
                        // both run in the background and do not wait for each other.
                        Init();
                        InitVlcControl();
                    }
                });
            }
        }

        public ICommand AddMusicCommand
        {
            get
            {

                return new RelayCommand<Object>((x) =>
                {
                    OpenFileDialog openFileDialog = new OpenFileDialog();
                    openFileDialog.Filter = ConfigBase.SoundFilter;
                    openFileDialog.Multiselect = true;
                    var result = openFileDialog.ShowDialog();
                    if (result.Value)
                    {
                        // Each chosen file gets a fresh GUID used both as its MusicId and as its
                        // server file name, keeping the original extension.
                        addMusicList = new List<AddMusicModel>();
                        for (int i = 0; i < openFileDialog.FileNames.Length; i++)
                        {
                            string musicId = Guid.NewGuid().ToString();

                            string fileName = openFileDialog.FileNames[i];
                            // For example, a file named song.mp3 becomes the GUID followed by
                            // ".mp3" under the configured music folder.
                            string serverMusicName = musicId + fileName.Substring(fileName.LastIndexOf("."));
                            string serverPath = ConfigBase.SoftConfigInfo.PathMusic + serverMusicName;

                            MusicModel musicModel = new MusicModel
                            {
                                AddDate = DateTime.Now,
                                IsNew = true,
                                MusicId = musicId,
                                MusicName = Path.GetFileNameWithoutExtension(fileName),
                                MusicPath = fileName,
                                TotalTime = FileHelper.GetMusicDuration(fileName)
                            };

                            // The new entry is shown at the top at once, flagged IsNew, before its
                            // upload has started.
                            MusicList.Insert(0, musicModel);

                            // Each file's upload runs on its own task, so several files upload at
                            // the same time.
                            Upload(fileName, serverPath, musicModel);
                        }
                    }
                });
            }
        }

        public ICommand DeleteMusicCommand
        {
            get
            {
                // x is the MusicModel of the row whose delete button was pressed.
                return new RelayCommand<Object>((x) =>
                {
                    if (IxroVoMessageBox.Show(Window.GetWindow(ucMusicList), Application.Current.Resources["IsDeleteMusic"].ToString() + "？",
                       Application.Current.Resources["Prompt"].ToString(),
                       IxroVoMessageBoxButton.OKCancel,
                       IxroVoMessageBoxImage.Question) == IxroVoMessageBoxResult.OK)
                    {
                        var musicModel = (MusicModel)x;
                        // The reply arrives off the UI thread, so removal and the failure message
                        // go through BeginInvoke; a reply whose status is not 1 is ignored without
                        // a message.
                        new DelMusicHandler().PostWithJWTAsync(musicModel.MusicId, (result) =>
                        {
                            ucMusicList.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                if (result != null && result.ResponseStatus == 1)
                                {
                                    if (Convert.ToBoolean(result.Data))
                                    {
                                        // The backing field is used directly; it is already
                                        // created because the row being deleted came from it.
                                        musicList.Remove(musicModel);
                                    }
                                    else
                                    {
                                        IxroVoMessageBox.Show(Window.GetWindow(ucMusicList), Application.Current.Resources["DeleteMusicFail"].ToString());
                                    }
                                }
                            }));
                        });

                    }
                });
            }
        }

        public ICommand SearchCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Every search restarts at page one, because the old page index may exceed the
                    // page count of the filtered result.
                    currentPageIndex = 1;
                    ixrovoProgressBar.Visibility = Visibility.Visible;
                    Task.Factory.StartNew(() =>
                    {
                        LoadMusicTotalNum();
                    }).ContinueWith(t =>
                    {
                        LoadMusicList();
                    }).ContinueWith(t =>
                    {
                        ucMusicList.Dispatcher.Invoke(new Action(() =>
                        {
                            ixrovoProgressBar.Visibility = Visibility.Hidden;
                        }));
                    });
                });
            }
        }

        public ICommand PlayAndPauseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Playing pauses; any other state resumes or starts the selected track.
                    if (control.SourceProvider.MediaPlayer != null)
                    {
                        if (control.SourceProvider.MediaPlayer.State == MediaStates.Playing)
                        {
                            control.SourceProvider.MediaPlayer.Pause();
                        }
                        else
                        {
                            // The paused track resumes where it stopped; another selected track
                            // is played from its path; a null selection throws here.
                            if (control.SourceProvider.MediaPlayer.State == MediaStates.Paused && playingMusicPath == selectedMusicModel.MusicPath)
                            {
                                control.SourceProvider.MediaPlayer.Play();
                            }
                            else
                            {
                                playingMusicPath = selectedMusicModel.MusicPath;
                                control.SourceProvider.MediaPlayer.Play(playingMusicPath);
                            }
                        }
                    }
                }, () => { return control != null && control.SourceProvider.MediaPlayer != null; });
            }
        }

        public ICommand MusicTypeCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    templateWindow = new TemplateWindow();
                    templateWindow.Title = "音乐类型";
                    templateWindow.Owner = Window.GetWindow(ucMusicList);

                    UCMusicTypeList ucMusicTypeList = new UCMusicTypeList();
                    templateWindow.AddChild(ucMusicTypeList);

                    // Opens the type editor modally.
                    templateWindow.ShowDialog();
                });
            }
        }
        #endregion

        private void ixrovoPageControl_PageChanged(object sender, PageChangedEventArgs args)
        {
            // The page index is stored even before loading ends, so the initial load picks it up.
            currentPageIndex = args.NewPage;
            if (isLoaded)
            {
                // Paging keeps the same filter, so only the page is fetched and the total count is
                // left as it is.
                ixrovoProgressBar.Visibility = Visibility.Visible;
                Task.Factory.StartNew(() =>
                {
                    LoadMusicList();
                }).ContinueWith(t =>
                {
                    ucMusicList.Dispatcher.Invoke(new Action(() =>
                    {
                        ixrovoProgressBar.Visibility = Visibility.Hidden;
                    }));
                });
            }
        }

        /// <summary>
        /// A new category is always shown from the first page.
        /// </summary>
        void CBoxClassify_DropDownClosed(object sender, EventArgs e)
        {
            // Nothing reloads when the selection is unchanged or when nothing was selected as the
            // list opened.
            if (selectedMusicTypeModel != null && menu != null && !selectedMusicTypeModel.Equals(menu))
            {
                currentPageIndex = 1;
                ixrovoProgressBar.Visibility = Visibility.Visible;
                Task.Factory.StartNew(() =>
                {
                    LoadMusicTotalNum();
                }).ContinueWith(t =>
                {
                    LoadMusicList();
                }).ContinueWith(t =>
                {
                    ucMusicList.Dispatcher.Invoke(new Action(() =>
                    {
                        ixrovoProgressBar.Visibility = Visibility.Hidden;
                    }));
                });
            }
        }

        void CBoxClassify_DropDownOpened(object sender, EventArgs e)
        {
            // Captured here so the close handler can tell whether the user picked a different
            // type.
            menu = selectedMusicTypeModel;
        }

        void SliderPlay_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isMouseDown = true;
        }

        void SliderPlay_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isMouseDown)
            {
               
                // The slider's range is the media length in milliseconds (set in the Playing
                // handler), so its value is used directly as the seek time.
                control.SourceProvider.MediaPlayer.Time = (long)ucMusicList.sliderPlay.Value;
                // Cleared after seeking so TimeChanged resumes driving the slider.
                isMouseDown = false;
            }
        }

        #region 文件上传
        private void Upload(string filePath, string serverPath, MusicModel music)
        {
            // The type is read now, on the UI thread, so a later category change does not alter
            // where this upload is filed.
            string musicType = selectedMusicTypeModel != null ? selectedMusicTypeModel.MenuId : String.Empty;
            // Written by the upload task and read by its continuation, which runs only after the
            // task ends.
            bool uploadSucceeded = false;
            Task.Factory.StartNew(() =>
            {
                FileSplit fileSplit = new FileSplit(filePath);
                var FileSize = fileSplit.FileSize;
                int UploadedSize = 0;
                // Loops piece by piece; the server answers each piece with the next offset to
                // send, and the loop stops when that offset reaches the file size or a request
                // fails.
                while (true)
                {
                    if (UploadedSize >= FileSize)
                    {
                        uploadSucceeded = true;
                        break;
                    }
                    string ServerPath = serverPath;
                    int StartOffset = UploadedSize;
                    int Conplate = 0;
                    // Conplate is 1 only for the piece that reaches the end of the file; with a
                    // 1000-byte file and 400-byte pieces, offsets 0 and 400 send 0 and offset 800
                    // sends 1.
                    if (UploadedSize + fileSplit.PieceSize < FileSize)
                    {
                        Conplate = 0;
                    }
                    else
                    {
                        Conplate = 1;
                    }

                    UploadCarveFileHandler uploadCarveFileHandler = new UploadCarveFileHandler(ServerPath, StartOffset, Conplate, 0);
                    byte[] buffer = fileSplit.GetPieceByOffset(UploadedSize);
                    HttpResponseModel result = uploadCarveFileHandler.PostFile(buffer, serverPath);
                    if (result != null && result.ResponseStatus == 1)
                    {
                        FileResponseModel file = JsonHelper.ToObject<FileResponseModel>(result.Data.ToString());

                        // Progress follows the offset the server reports rather than the bytes
                        // sent locally.
                        UploadedSize = file.StartOffset;

                        ucMusicList.Dispatcher.Invoke(new Action(() =>
                        {
                            // Rounded down to whole percent; 512000 of 2048000 bytes shows 25.
                            music.UploadPercent = Math.Floor(UploadedSize * 100.0 / FileSize);
                            music.IsUploading = true;
                        }));

                    }
                    else
                    {
                        // On a failed piece the loop ends without success, so the entry keeps its
                        // partial progress and is not registered.
                        break;
                    }
                }
            }).ContinueWith(t =>
            {
                ucMusicList.Dispatcher.Invoke(new Action(() =>
                {
                    // The file is registered with the music library only when every piece was
                    // accepted.
                    if (!uploadSucceeded)
                    {
                        return;
                    }
                    AddMusicModel addMusicModel = new AddMusicModel
                    {
                        MusicId = music.MusicId,
                        MusicName = music.MusicName,
                        MusicPath = serverPath,
                        MusicSize = (int)new FileInfo(filePath).Length,
                        TotalSecond = String.IsNullOrEmpty(music.TotalTime) ? 0 : music.TotalTime == "0" ? 0 : (int.Parse(music.TotalTime.Split(':')[0]) * 60 + int.Parse(music.TotalTime.Split(':')[1])),
                        SchoolId = ConfigBase.SchoolId,
                        MusicType = musicType,
                    };

                    // Registration runs inside the Dispatcher call, so it blocks the UI thread
                    // until the server answers.
                    var result = new AddMusicHandler().PostWithJWT(addMusicModel);
                    if (result != null && result.ResponseStatus == 1)
                    {
                        if (Convert.ToBoolean(result.Data))
                        {
                            // The entry leaves its uploading and new state only when the server
                            // confirms the record was added.
                            music.IsUploading = false;
                            music.UploadComplated = true;
                            music.IsNew = false;
                        }
                    }
                }));


            });
        }
        #endregion

        #region 初始化
        private void Init()
        {
            // Steps run in order: types first, so the first type is selected before the count and
            // the list read its MenuId.
            Task.Factory.StartNew(() =>
            {
                LoadMusicTypeList();

            }, ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                LoadMusicTotalNum();

            }, ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                LoadMusicList();

            }, ConfigBase.CancellationToken.Token).ContinueWith(t =>
            {
                ucMusicList.Dispatcher.Invoke(new Action(() =>
                {
                    isLoaded = true;
                    ixrovoProgressBar.Visibility = Visibility.Hidden;
                }));

            });
        }

        private void LoadMusicTypeList()
        {
            HttpResponseModel result = new GetAllMusicTypeHandler(ConfigBase.SchoolId).GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                List<MusicMenuModel> list = JsonHelper.ToObject<List<MusicMenuModel>>(result.Data.ToString());
                // Invoke blocks until the UI thread has filled the list and set the selection, so
                // the next step already sees the selected type.
                ucMusicList.Dispatcher.Invoke(new Action(() =>
                {
                    MusicTypeList.Clear();
                    foreach (MusicMenuModel model in list)
                    {
                        MusicTypeList.Add(model);
                    }

                    if (MusicTypeList.Count > 0)
                    {
                        // The first type returned becomes the default filter for the initial count
                        // and page.
                        SelectedMusicTypeModel = MusicTypeList[0];
                    }
                }));
            }
        }

        private void LoadMusicTotalNum()
        {
            // The count uses the same type, school and trimmed search filter as LoadMusicList, so
            // the pager total matches the listed rows.
            HttpResponseModel result = new GetMusicListNumberHandler(selectedMusicTypeModel != null ? selectedMusicTypeModel.MenuId : String.Empty, ConfigBase.SchoolId, searchKey.Trim()).GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                int _totalCount = Convert.ToInt32(result.Data);
                ucMusicList.Dispatcher.Invoke(new Action(() =>
                {
                    TotalCount = _totalCount;
                }));
            }
        }

        private void LoadMusicList()
        {
            // Row indexes are one-based and inclusive: page 3 with a page size of 20 asks for rows
            // 41 to 60.
            int startRowIndex = (currentPageIndex - 1) * pageSize + 1;
            int endRowIndex = currentPageIndex * pageSize;

            HttpResponseModel result = new GetMusicListHandler(selectedMusicTypeModel != null ? selectedMusicTypeModel.MenuId : String.Empty, ConfigBase.SchoolId, searchKey.Trim(), startRowIndex, endRowIndex).GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                List<MusicModel> list = JsonHelper.ToObject<List<MusicModel>>(result.Data.ToString());
                ucMusicList.Dispatcher.Invoke(new Action(() =>
                {
                    // The page replaces the whole list, including entries still uploading; on a
                    // failed request the old rows stay.
                    MusicList.Clear();
                    foreach (MusicModel model in list)
                    {
                        MusicList.Add(model);
                    }
                }));
            }
        }

        private void InitVlcControl()
        {
            // Any earlier player host is disposed before a new one is created, so only one player
            // is live at a time.
            if (control != null)
            {
                control.Dispose();
            }
            pbPlay.Visibility = Visibility.Visible;
            control = new VlcControl();
            // CreatePlayer loads the native VLC libraries from the configured folder on a
            // background task; the busy indicator shows until it ends.
            Task.Factory.StartNew(() => { control.SourceProvider.CreatePlayer(ConfigBase.VlcLibDirectory); }).ContinueWith(t =>
            {
                ucMusicList.Dispatcher.BeginInvoke(new Action(() =>
                {
                    pbPlay.Visibility = Visibility.Collapsed;
                }));

                // Player events arrive on VLC threads, so each handler posts its UI change through
                // BeginInvoke.
                control.SourceProvider.MediaPlayer.MediaChanged += (object sender, VlcMediaPlayerMediaChangedEventArgs e) =>
                {
                    ucMusicList.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ucMusicList.runTime.Text = "00:00:00";
                        ucMusicList.runLength.Text = "00:00:00";
                    }));
                };

                control.SourceProvider.MediaPlayer.TimeChanged += (object sender, VlcMediaPlayerTimeChangedEventArgs e) =>
                {
                    ucMusicList.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (control.SourceProvider.MediaPlayer != null)
                        {
                            // While the thumb is held the slider and elapsed time are frozen; the
                            // release handler then seeks to where it was dropped.
                            if (!isMouseDown)
                            {
                                ucMusicList.sliderPlay.Value = control.SourceProvider.MediaPlayer.Time;
                                ucMusicList.runTime.Text = FormatTime(control.SourceProvider.MediaPlayer.Time);
                            }
                        }
                    }));
                };

                control.SourceProvider.MediaPlayer.Playing += (object sender, VlcMediaPlayerPlayingEventArgs e) =>
                {
                    ucMusicList.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Length is known only once playback starts, so the slider range and total
                        // time are set here in milliseconds.
                        ucMusicList.sliderPlay.Maximum = control.SourceProvider.MediaPlayer.Length;
                        ucMusicList.runLength.Text = FormatTime(control.SourceProvider.MediaPlayer.Length);
                    }));
                };

                control.SourceProvider.MediaPlayer.Stopped += (object sender, VlcMediaPlayerStoppedEventArgs e) =>
                {
                    ucMusicList.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // Resets the play toggle when playback ends so the button again offers
                        // play.
                        ucMusicList.btnPlay.IsChecked = false;
                    }));
                };
            });
        }

        private string FormatTime(long time)
        {
            // time is in milliseconds; multiplying by 10,000,000 and dividing by 1000 gives ticks,
            // so 125000 ms becomes 1,250,000,000 ticks and formats as 00:02:05.
            TimeSpan span = TimeSpan.FromTicks((long)Math.Round(10000000 * time / 1000d, 0));

            return span.ToString(@"hh\:mm\:ss");
        }

        #endregion
    }
}
