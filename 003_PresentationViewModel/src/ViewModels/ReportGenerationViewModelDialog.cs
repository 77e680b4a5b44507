/*
 * Lets the user choose an orientation and a .docx/.doc path for a report request, then generates
 * the report on a worker thread. Show stores the request and proposes a default file name in the
 * remembered reports directory. Picking a path through the save-file dialog updates that
 * remembered directory. Show must come before the Generate and SelectSavePath commands, because
 * the file name and the generation both read the stored request.
 */
using Common;
using Common.Helpers;
using Common.Logging;
using Domain.Application.Services;
using Domain.Models;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.Common;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace Presentation.ViewModel.ViewModels
{
    public class ReportGenerationViewModelDialog : DialogViewModel, IReportGenerationDialog
    {
        private readonly IReportGenerator reportGenerator;
        private readonly ISaveFileDialog saveFileDialog;
        private readonly IReportTemplatesStore templatesStore;
        private readonly IClock clock;
        private readonly IUserInteraction userInteraction;
        /// <summary>
        /// Shared context that holds the reports directory across dialog uses; SetSavePath writes
        /// the chosen folder back to it.
        /// </summary>
        private readonly IReportGeneratorDialogContext reportGeneratorDialogContext;
        private const string ExtensionDoc = ".doc";
        private const string DefaultExtensionDocx = ".docx";
        private ReportGenerationInfo reportGenerationInfo;
        private bool _isPortrait;
        private bool _isLandscape;
        private string _savePath;

        private CommunityToolkit.Mvvm.Input.IRelayCommand _selectSavePath;
        private CommunityToolkit.Mvvm.Input.IRelayCommand _close;
        private CommunityToolkit.Mvvm.Input.IRelayCommand _generate;
        /// <summary>
        /// Filter order for the save dialog: .docx first, then .doc.
        /// </summary>
        private readonly IEnumerable<string> filterExtensions = new[] { $"{DefaultExtensionDocx}", $"{ExtensionDoc}" };

        public ReportGenerationViewModelDialog(IReportGenerator reportGenerator, IUserInteraction userInteraction, ISaveFileDialog saveFileDialog, IReportTemplatesStore templatesStore, IClock clock, IReportGeneratorDialogContext reportGeneratorDialogContext)
        {
            this.reportGenerator = reportGenerator ?? throw new ArgumentNullException(nameof(reportGenerator));
            this.saveFileDialog = saveFileDialog ?? throw new ArgumentNullException(nameof(saveFileDialog));
            this.templatesStore = templatesStore ?? throw new ArgumentNullException(nameof(templatesStore));
            this.clock = clock ?? throw new ArgumentNullException(nameof(clock));
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
            this.reportGeneratorDialogContext = reportGeneratorDialogContext ?? throw new ArgumentNullException(nameof(reportGeneratorDialogContext));

            // Portrait is the default; setting either flag to true clears the other.
            IsPortrait = true;
        }


        public string TitleIcon => GetIcon("connected_dots_323743.svg");
        public string BackIcon => GetIcon("arrow_left_9095A1.svg");
        public string GenerateIcon => GetIcon("connected_dots_584600.svg");
        public string PortraitIcon => GetIcon("resize_y_565D6D.svg");
        public string LandscapeIcon => GetIcon("resize_x_565D6D.svg");

        public string Title => Resources.ReportGeneration;
        public string BackText => Resources.Back;
        public string GenerateText => Resources.Generate;
        public string ReportModelText => Resources.ReportModel;
        public string PortraitText => Resources.Portrait;
        public string LandscapeText => Resources.Landscape;

        public string SavePathText => Resources.ReportSavePath;

        public bool IsPortrait
        {
            get => _isPortrait;
            // The equality check stops the two setters from recursing. Setting IsLandscape to true
            // sets IsPortrait to false, and that inner call sees a false value, so it changes
            // nothing else. Setting either flag to false directly leaves both false.
            set
            {
                if (_isPortrait != value)
                {
                    _isPortrait = value;
                    OnPropertyChanged(nameof(IsPortrait));
                    if (value)
                        IsLandscape = false;
                }
            }
        }

        public bool IsLandscape
        {
            get => _isLandscape;
            set
            {
                if (_isLandscape != value)
                {
                    _isLandscape = value;
                    OnPropertyChanged(nameof(IsLandscape));
                    if (value)
                        IsPortrait = false;
                }
            }
        }

        public string SavePath
        {
            get => _savePath;
            set
            {
                if (_savePath != value)
                {
                    _savePath = value;
                    OnPropertyChanged(nameof(SavePath));
                    // Generate's enabled state depends only on SavePath, so each change re-queries
                    // CanGenerate.
                    Generate.NotifyCanExecuteChanged();
                }
            }
        }
        public CommunityToolkit.Mvvm.Input.IRelayCommand SelectSavePath => _selectSavePath ?? (_selectSavePath = new CommunityToolkit.Mvvm.Input.RelayCommand(SetSavePath));

        public CommunityToolkit.Mvvm.Input.IRelayCommand Close => _close ?? (_close = new CommunityToolkit.Mvvm.Input.RelayCommand(ClosePopup));

        public CommunityToolkit.Mvvm.Input.IRelayCommand Generate => _generate ?? (_generate = new CommunityToolkit.Mvvm.Input.RelayCommand(GenerateReportAsync, CanGenerate));

        private bool CanGenerate()
        {
            return !string.IsNullOrWhiteSpace(SavePath);
        }

        /// <summary>
        /// The request is stored first because GetDefaultReportFilePath reads it to build the file
        /// name; assigning SavePath also refreshes Generate.
        /// </summary>
        void IReportGenerationDialog.Show(ReportGenerationInfo reportRequestInfo)
        {
            reportGenerationInfo = reportRequestInfo;
            SavePath = GetDefaultReportFilePath();
            userInteraction.ShowPopup(this);
        }

        private string GetDefaultReportFilePath()
        {
            return Path.Combine(reportGeneratorDialogContext.ReportsDirectoryPath, GetReportFileName());
        }

        private void SetSavePath()
        {
            // If the save dialog returns no value, SavePath and the remembered directory stay as
            // they were. Otherwise the chosen folder becomes the starting directory for later
            // reports.
            Maybe<string> path = GetFilePath();
            if (path.HasValue)
            {
                SavePath = path.Value;

                reportGeneratorDialogContext.ReportsDirectoryPath = Path.GetDirectoryName(SavePath);
            }
        }

        private Maybe<string> GetFilePath()
        {
            var fileName = GetReportFileName();
            var settings = new SaveFileSettings(Resources.SelectReportSavePath, reportGeneratorDialogContext.ReportsDirectoryPath, fileName, Resources.WordDocumentsFiles, filterExtensions);
            return saveFileDialog.SaveFileDialog(settings);
        }

        /// <summary>
        /// Uses the first tested object's site name, or empty when there are none. With site
        /// "North" the name is &lt;Report text&gt;_North_&lt;stamp&gt;.docx; with no objects it is
        /// &lt;Report text&gt;__&lt;stamp&gt;.docx. The extension is always .docx.
        /// </summary>
        private string GetReportFileName()
        {
            var siteName = reportGenerationInfo.TestedObjects.Any() ? reportGenerationInfo.TestedObjects.First().Site.Name : string.Empty;
            var dateTimeStamp = clock.Now.ToLocalizedTimeStamp(CultureInfo.CurrentCulture);
            return $"{Resources.Report}_{siteName}_{dateTimeStamp}.docx";
        }

        private void ClosePopup()
        {
            CloseDialog();
        }

        /// <summary>
        /// Generation runs on a new thread so the UI thread can show the waiting dialog;
        /// TryGenerateReport closes that dialog on every path.
        /// </summary>
        private void GenerateReportAsync()
        {
            Log.Debug($"Starting to generate report...");

            var saveThread = new Thread(TryGenerateReport);
            saveThread.Start();

            ShowWaiting();
        }

        /// <summary>
        /// Runs on the worker thread. The request is completed from the current SavePath and
        /// orientation just before generation. On success the waiting dialog closes, then the
        /// dialog closes through the dispatcher, then the success message is shown.
        /// </summary>
        private void TryGenerateReport()
        {
            try
            {
                Log.Debug($"Trying to generate report");
                
                PrepareReportGenerationInfo();

                reportGenerator.Generate(reportGenerationInfo);

                Log.Debug($"Report generated successfully");

                CloseWaiting();
                CloseDialogFromNonUIThread();
                ShowSaveSucceedMessage();

            }
            catch (Domain.Exceptions.InfrastructureException ex)
            {
                CloseWaiting();
                Log.Critical($"Infrastructure error occurred when generating report", ex.Message);
                Log.Critical(ex, true);
                ShowExceptionOnDialog(ex);
                CloseDialogFromNonUIThread();
            }
            catch (Domain.Exceptions.DomainException ex)
            {
                CloseWaiting();
                Log.Critical($"Domain error occurred when generating report", ex.Message);
                Log.Critical(ex, true);
                ShowExceptionOnDialog(ex);
                CloseDialogFromNonUIThread();
            }
            catch (Exception ex)
            {
                CloseWaiting();
                Log.Critical($"Error occurred when generating report", ex.Message);
                Log.Critical(ex, true);
                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnGeneratingReport));
                CloseDialogFromNonUIThread();
            }
        }

        private void PrepareReportGenerationInfo()
        {
            Log.Debug("Preparing report generation info");
            reportGenerationInfo.TemplateFilePath = GetTemplatePath();
            reportGenerationInfo.DestinationFilePath = SavePath;
            // Landscape only when IsLandscape is set; if both flags are false, the report is
            // Portrait.
            reportGenerationInfo.ReportMode = IsLandscape ? ReportMode.Landscape : ReportMode.Portrait;
        }

        private string GetTemplatePath()
        {
            return templatesStore.GetTemplate(CultureInfo.CurrentCulture);
        }

        private void CloseDialogFromNonUIThread()
        {
            userInteraction.DispatcherInvoke(CloseDialog);
        }

        private void ShowSaveSucceedMessage()
        {
            userInteraction.ShowMessageDialog(Resources.Success, Resources.ReportGenerated);
        }

        private void ShowExceptionOnDialog(Exception ex)
        {
            userInteraction.ShowErrorMessageDialog(ex);
        }

        private static Exception GetExceptionWithAdequateMessageToShow(string message)
        {
            return new Exception(message);
        }

        private void ShowWaiting()
        {
            userInteraction.ShowWaitingDialog();
        }

        private void CloseWaiting()
        {
            userInteraction.CloseWaitingDialogIfOpened();
        }
    }
}
