/*
 * Collects a courseware name and a grade, subject and series choice in a modal dialog, then writes
 * them into the window's CourseInfo. When the view runs the loaded command with the window, three
 * dictionary lists are fetched over HTTP on a worker thread and handed to the UI thread through
 * the window's Dispatcher. Defaults are then chosen from the ids stored on the window's
 * CourseDetailVM, or from the first entry of each list. OKCommand checks the input, copies ids,
 * display names and the current user id into CourseInfo, and closes the dialog with a true result;
 * CloseWindowCommand closes it with false. The window reference has to be set by the loaded
 * command before the other commands or the loaders use it.
 */
using IxroVo.ControlLibrary;
using IxroVo.CoreLibrary.CoreBase;
using IxroVo.CoreLibrary.PublicLib;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Quabetor.HttpRequest.Handlers;
using Quabetor.HttpRequest.Models;
using Quabetor.Modules.CoursewareLib.Views.Courseware;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Quabetor.Modules.CoursewareLib.ViewModels.Courseware
{
    /// <summary>
    /// There is no constructor, so every field starts out null until the loaded command runs and
    /// the loaders fill the lists.
    /// </summary>
    public class CoursewareInfoViewModel : ObservableObject
    {
        /// <summary>
        /// Holds the dialog that owns this view model: its Owner is used for message boxes, its
        /// Dispatcher for UI-thread work, and its CourseInfo and CourseDetailVM for output and
        /// starting values.
        /// </summary>
        private CoursewareInfoWindow coursewareInfoWindow;
        private string coursewareName;
        /// <summary>
        /// Each list holds dictionary entries from the server, and its Selected field holds one of
        /// those entries, or null until LoadCoursewareInfo picks one.
        /// </summary>
        private List<DicModel> gradeList;
        private DicModel grade;
        private List<DicModel> subjectList;
        private DicModel subject;
        private List<DicModel> seriesList;
        private DicModel series;


        public string CoursewareName
        {
            get { return coursewareName; }
            set
            {
                coursewareName = value;
                RaisePropertyChanged(() => CoursewareName);
            }
        }
        
        /// <summary>
        /// Each Selected setter is called by LoadCoursewareInfo on the UI thread and can also be
        /// set by the view's bindings; OKCommand reads Id and DicName from each.
        /// </summary>
        public DicModel SelectedGrade
        {
            get { return grade; }
            set
            {
                grade = value;
                RaisePropertyChanged(() => SelectedGrade);
            }
        }

        public DicModel SelectedSubject
        {
            get { return subject; }
            set
            {
                subject = value;
                RaisePropertyChanged(() => SelectedSubject);
            }
        }

        public DicModel SelectedSeries
        {
            get { return series; }
            set
            {
                series = value;
                RaisePropertyChanged(() => SelectedSeries);
            }
        }

        /// <summary>
        /// The loaders assign these inside Dispatcher.Invoke, so the change notice is raised on the
        /// UI thread, and each load replaces the whole list.
        /// </summary>
        public List<DicModel> GradeList
        {
            get { return gradeList; }
            set
            {
                gradeList = value;
                RaisePropertyChanged(() => GradeList);
            }
        }

        public List<DicModel> SubjectList
        {
            get { return subjectList; }
            set
            {
                subjectList = value;
                RaisePropertyChanged(() => SubjectList);
            }
        }

        public List<DicModel> SeriesList
        {
            get { return seriesList; }
            set
            {
                seriesList = value;
                RaisePropertyChanged(() => SeriesList);
            }
        }

        /// <summary>
        /// Each read of the property builds a new RelayCommand. The parameter must be the
        /// CoursewareInfoWindow itself, because the as cast stores null for any other object, and
        /// every later step dereferences the field.
        /// </summary>
        public ICommand CoursewareInfoWindowLoadedCommand
        {
            get
            {
                return new RelayCommand<object>(x =>
                {
                    coursewareInfoWindow = x as CoursewareInfoWindow;
                    // Each run of this command calls Init again, which fetches the lists again and
                    // resets the selections.
                    Init();
                });
            }
        }

        public ICommand OKCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The name and the grade, subject and series selections are checked; the
                    // selections stay null if their lists came back empty or failed to load.
                    if (string.IsNullOrEmpty(CoursewareName))
                    {
                        // The name is checked first, so an empty name is reported even when the
                        // selections are also missing.
                        IxroVoMessageBox.Show(coursewareInfoWindow.Owner, "请输入课件名称");
                        return;
                    }
                    // One message covers all three selections, and nothing is written to
                    // CourseInfo until every check passes.
                    if (SelectedGrade == null || SelectedSubject == null || SelectedSeries == null)
                    {
                        IxroVoMessageBox.Show(coursewareInfoWindow.Owner, "请选择年级、学科和系列");
                        return;
                    }

                    coursewareInfoWindow.CourseInfo.CourseName = CoursewareName;
                    coursewareInfoWindow.CourseInfo.GradeId = SelectedGrade.Id;
                    coursewareInfoWindow.CourseInfo.SubjectId = SelectedSubject.Id;
                    coursewareInfoWindow.CourseInfo.SeriesId = SelectedSeries.Id;
                    // TeacherId comes from the logged-in user's configuration, not from any field
                    // on this dialog.
                    coursewareInfoWindow.CourseInfo.TeacherId = ConfigBase.UserId;
                    // The display names are copied together with the ids, so the caller can show
                    // the choices without the dictionary lists.
                    coursewareInfoWindow.CourseInfo.GradeName = SelectedGrade.DicName;
                    coursewareInfoWindow.CourseInfo.SubjectName = SelectedSubject.DicName;
                    coursewareInfoWindow.CourseInfo.SeriesName = SelectedSeries.DicName;
                    // Setting DialogResult closes the dialog and returns true from ShowDialog to
                    // the caller, which reads the filled CourseInfo.
                    coursewareInfoWindow.DialogResult = true;
                });
            }
        }

        public ICommand CloseWindowCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // CourseInfo is left untouched on this path, so the caller sees false and no
                    // new values.
                    coursewareInfoWindow.DialogResult = false;
                });
            }
        }

        #region Private method
        private void Init()
        {
            // The three lists load one after another on a worker thread; LoadCoursewareInfo runs
            // only after all three, so it can choose defaults from them.
            Task.Factory.StartNew(() =>
            {
                // If one loader throws, the loaders after it are skipped. LoadCoursewareInfo still
                // runs because the continuation has no options, finds those lists null, and leaves
                // their selections null.
                LoadSeriesList();
                LoadGradeList();
                LoadSubjectList();
            }).ContinueWith(t => LoadCoursewareInfo());
        }

        /// <summary>
        /// 课件信息
        /// </summary>
        private void LoadCoursewareInfo()
        {
            // BeginInvoke queues this after the Invoke calls that set the lists, so it sees the
            // loaded lists.
            coursewareInfoWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                // When the window carries a CourseDetailVM, its name and stored ids seed the form;
                // without one, only the first entry of each list is chosen and CoursewareName is
                // left as it is.
                if (coursewareInfoWindow.CourseDetailVM != null)
                {
                    // The name is copied even when every list failed to load.
                    CoursewareName = coursewareInfoWindow.CourseDetailVM.CoursewareName;
                    if (SeriesList != null && SeriesList.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(coursewareInfoWindow.CourseDetailVM.SeriesId))
                        {
                            // With a stored id the matching entry is chosen; if none matches the
                            // selection stays null and OKCommand will ask for a selection.
                            SelectedSeries = SeriesList.FirstOrDefault(p => p.Id == coursewareInfoWindow.CourseDetailVM.SeriesId);
                        }
                        else
                        {
                            // With no stored id the first entry becomes the default.
                            SelectedSeries = SeriesList[0];
                        }
                    }
                    // Grade follows the same rule as series: a non-empty stored id is matched by
                    // exact string equality, and an empty or null GradeId selects GradeList[0].
                    if (GradeList != null && GradeList.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(coursewareInfoWindow.CourseDetailVM.GradeId))
                        {
                            SelectedGrade = GradeList.FirstOrDefault(p => p.Id == coursewareInfoWindow.CourseDetailVM.GradeId);
                        }
                        else
                        {
                            SelectedGrade = GradeList[0];
                        }
                    }
                    // An empty or null SubjectId selects the first subject, and an id with no
                    // match leaves SelectedSubject null.
                    if (SubjectList != null && SubjectList.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(coursewareInfoWindow.CourseDetailVM.SubjectId))
                        {
                            SelectedSubject = SubjectList.FirstOrDefault(p => p.Id == coursewareInfoWindow.CourseDetailVM.SubjectId);
                        }
                        else
                        {
                            SelectedSubject = SubjectList[0];
                        }
                    }
                }
                else
                {
                    // On this branch an empty or null list leaves its selection null, and
                    // OKCommand then asks the user to choose.
                    if (SeriesList != null && SeriesList.Count > 0)
                    {
                        SelectedSeries = SeriesList[0];
                    }
                    if (GradeList != null && GradeList.Count > 0)
                    {
                        SelectedGrade = GradeList[0];
                    }
                    if (SubjectList != null && SubjectList.Count > 0)
                    {
                        SelectedSubject = SubjectList[0];
                    }
                }
            }));
        }

        /// <summary>
        /// 课件系列列表
        /// </summary>
        private void LoadSeriesList()
        {
            // The boolean argument differs from the grade and subject calls, which pass false.
            HttpResponseModel result = new GetSchoolSeriesListHandler(ConfigBase.SchoolId, true).GetWithJWT();
            // Only ResponseStatus 1 counts as success. A null response or any other status leaves
            // SeriesList as it was and shows no message.
            if (result != null && result.ResponseStatus == 1)
            {
                // Data is turned into a string and parsed as a JSON array of DicModel, and the
                // parsed list is assigned even if it is empty.
                List<DicModel> list = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                // Invoke blocks the worker until the UI thread has set the list, so the next
                // loader starts only after this list is published.
                coursewareInfoWindow.Dispatcher.Invoke(new Action(() =>
                {
                    SeriesList = list;
                }));
            }
        }

        /// <summary>
        /// 课件年级列表
        /// </summary>
        private void LoadGradeList()
        {
            // The grade list is requested without the school id that the series request passes.
            HttpResponseModel result = new GetCoursewareGradeHandler(false).GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                // Same parsing as the series list: a JSON array of DicModel taken from Data's
                // string form.
                List<DicModel> list = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                coursewareInfoWindow.Dispatcher.Invoke(new Action(() =>
                {
                    GradeList = list;
                }));
            }
        }

        /// <summary>
        /// 课件学科列表
        /// </summary>
        private void LoadSubjectList()
        {
            // The subject list, like the grade list, is requested only with the false flag.
            HttpResponseModel result = new GetCoursewareSubjectHandler(false).GetWithJWT();
            if (result != null && result.ResponseStatus == 1)
            {
                List<DicModel> list = JsonHelper.ToObject<List<DicModel>>(result.Data.ToString());
                // It is published through Invoke like the other lists, so when this call returns
                // all three loads are done before LoadCoursewareInfo is queued.
                coursewareInfoWindow.Dispatcher.Invoke(new Action(() =>
                {
                    SubjectList = list;
                }));
            }
        }
        #endregion

    }
}
