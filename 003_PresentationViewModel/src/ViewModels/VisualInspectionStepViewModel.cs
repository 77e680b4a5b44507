/*
 * Shows a visual inspection step as a Name and Description copied from a held VisualInspection.
 * ToModel returns that held object itself instead of building one from the fields, so Name and
 * Description are not carried back into the model. UpdateWith replaces the held object and refills
 * the fields; without one, the fields are emptied.
 */
using Domain.Models.VisualInspections;
using Presentation.ViewModel.Languages;

namespace Presentation.ViewModel.ViewModels
{
	public class VisualInspectionStepViewModel : StepViewModel<VisualInspection>
	{
		/// <summary>
		/// Stays null after the title-only constructor; ResetProperties then empties the fields
		/// instead of copying.
		/// </summary>
		private VisualInspection visualInspection;
		private string _name;
		private string _description;

		public VisualInspectionStepViewModel(string title,
											string iconFileName)
			: base(title, iconFileName, "")
		{
			EmptyProperties();
		}

		public VisualInspectionStepViewModel(string title,
									string iconFileName,
									VisualInspection visualInspection)
			: base(title, iconFileName, "")
		{
			this.visualInspection = visualInspection ?? throw new ArgumentNullException(nameof(visualInspection));

			ResetProperties();
		}

		public string NameText => Resources.Name;
		public string DescriptionText => Resources.Description;

		public string Name
		{
			get => _name;
			set
			{
				if (_name != value)
				{
					_name = value;
					OnPropertyChanged(nameof(Name));
				}
			}

		}

		public string Description
		{
			get => _description;
			set
			{
				if (_description != value)
				{
					_description = value;
					OnPropertyChanged(nameof(Description));
				}
			}
		}

		public override VisualInspection ToModel()
		{
			return visualInspection;
		}

		public override void ResetProperties()
		{
			if (visualInspection != null)
			{
				Name = visualInspection.Name;
				Description = visualInspection.Description;
			}
			else
				EmptyProperties();
		}

		private void EmptyProperties()
		{
			Name = string.Empty;
			Description = string.Empty;
		}

		public override void UpdateWith(VisualInspection visualInspection)
		{
			// Replaces the held object and refills Name and Description from it through
			// ResetProperties.
			this.visualInspection = visualInspection;
			ResetProperties();
		}
	}
}
