/*
 * Base for the three instruction-result levels: the constructor turns a MeasureStatus into an icon
 * string once and stores the name, and each level answers HasSubInstructions to say whether it has
 * children to show.
 */
using Domain.Models.History;

namespace Presentation.ViewModel.ViewModels
{
    public abstract class InstructionResultViewModel : ViewModel
    {
        #region Constructor
        protected InstructionResultViewModel(MeasureStatus status, string name)
        {
            // StatusIcon is get-only and raises no change notification, so it keeps the icon of
            // the status passed in here.
            StatusIcon = GetStatusIcon(status);
            Name = name;
        }
        #endregion

        #region Properties
        private string NotApplicableIcon { get { return MeasureStatus.NotApplicable.GetStatusIcon(); } }
        private string NotPerformedIcon { get { return MeasureStatus.NotPerformed.GetStatusIcon(); } }
        private string AbortedIcon { get { return MeasureStatus.Aborted.GetStatusIcon(); } }
        private string FailedIcon { get { return MeasureStatus.Failed.GetStatusIcon(); } }
        private string PerformedIcon { get { return MeasureStatus.Performed.GetStatusIcon(); } }
        /// <summary>
        /// Returns the Success icon on every instance, whatever this result's own status is.
        /// </summary>
        public string SuccessIcon { get { return MeasureStatus.Success.GetStatusIcon(); } }
        #endregion

        #region Private Methods
        private string GetStatusIcon(MeasureStatus status)
        {
            return status.GetStatusIcon();
        }
        #endregion

        #region Public Properties
        public string StatusIcon { get; }
        public string Name { get; }

        public abstract bool HasSubInstructions { get; }
        #endregion
    }
}
