/*
 * Selectable wrapper around a TestedObject that copies its name once, uses a fixed cube icon, and
 * defines equality by the wrapped TestedObject, so two wrappers of equal objects count as the same
 * item in collections and selection.
 */
using Domain.Models.History;
using Presentation.ViewModel.ViewModels.Common;

namespace Presentation.ViewModel.ViewModels
{
    public class TestedObjectViewModel : SelectableData<TestedObject>
    {
        #region Constructor
        public TestedObjectViewModel(TestedObject testedObject) : base(testedObject)
        {
            Name = testedObject.Name;
            Icon = GetIcon("cube_565D6D.svg");
        }
        #endregion

        #region Properties      

        public TestedObject TestedObject
        {
            get { return entityObject; }
        }
        public string Name { get; }
        public string Icon { get; }
        #endregion

        #region Public Methods      

        public override bool Equals(object? obj)
        {
            if (obj is TestedObjectViewModel testedObjectVm)
            {
                // Delegates to TestedObject.Equals, whose rule belongs to the domain type;
                // GetHashCode below uses the same object so equal wrappers hash alike.
                return TestedObject.Equals(testedObjectVm.TestedObject);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return TestedObject.GetHashCode();
        }
        #endregion
    }
}
