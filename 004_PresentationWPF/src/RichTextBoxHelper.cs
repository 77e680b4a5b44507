using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Presentation.WPF
{
	public static class RichTextBoxHelper
    {
		/// <summary>
		/// Enables two-way binding of the content of a flow document contained in a RichTextBox
		/// </summary>
		public static readonly DependencyProperty BoundDocumentProperty = DependencyProperty.RegisterAttached
			(
				"BoundDocument",
				typeof(FlowDocument),
				typeof(RichTextBoxHelper),
				new FrameworkPropertyMetadata
				{
					DefaultValue = null,
					BindsTwoWayByDefault = true,
					PropertyChangedCallback = OnBoundDocumentChanged
				}
			);

		/// <summary>
		/// Setter for BoundDocumentProperty
		/// </summary>
		public static void SetBoundDocument(DependencyObject obj, FlowDocument value)
		{
			obj.SetValue(BoundDocumentProperty, value);
		}

		/// <summary>
		/// Getter for BoundDocumentProperty
		/// </summary>
		public static FlowDocument GetBoundDocument(DependencyObject obj)
		{
			return (FlowDocument)(obj.GetValue(BoundDocumentProperty));
		}

		/// <summary>
		/// Handles changes to the BoundDocument property.
		/// </summary>
		private static void OnBoundDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Targets that are not a RichTextBox are ignored.
			var rtb = d as RichTextBox;

			if (rtb != null)
			{
				// Only the bound-to-control direction is handled. The control shows the same
				// FlowDocument instance, so edits change that object in place rather than pushing
				// a new value back.
				rtb.Document = e.NewValue as FlowDocument ?? new FlowDocument();
			}
		}
	}
}
