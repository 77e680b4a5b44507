/*
 * Common base for the step editors, forwarding title, icon and information text to
 * SingleTestViewModel.
 */
namespace Presentation.ViewModel.ViewModels
{
    public abstract class StepViewModel<TModel> : SingleTestViewModel<TModel>
    {
        public StepViewModel(string title,
                              string iconFileName,
                              string information = "")
            : base(title, iconFileName, information)
        {}
    }
}
