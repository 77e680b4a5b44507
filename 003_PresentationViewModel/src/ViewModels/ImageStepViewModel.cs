/*
 * Edits an image step: the user picks a file through the open-file dialog, its bytes are stored as
 * a Base64 string together with an image type taken from the file extension, and the display time
 * is either a whole number of seconds or permanent. ResetProperties and UpdateWith fill the fields
 * from defaults or from an existing ImageStep, each passing through the same fill methods and
 * ending with focus on the image field. ToModel validates the fields first and only then builds a
 * new ImageStep, throwing InvalidInputException with a localized message on an empty image or a
 * bad duration. Base64Image and currentImageType are written together whenever a fill or a file
 * pick happens.
 */
using CommunityToolkit.Mvvm.Input;
using Common;
using Common.Helpers;
using Common.Logging;
using Domain.Models.AutomaticScripts;
using Presentation.ViewModel.Exceptions;
using Presentation.ViewModel.Helpers;
using Presentation.ViewModel.Languages;
using Presentation.ViewModel.ViewModels.Common;
using System.IO;

namespace Presentation.ViewModel.ViewModels
{
    public class ImageStepViewModel : StepViewModel<ImageStep>
    {
        /// <summary>
        /// Which input the view should focus: Image after a reset or load, Duration when the
        /// duration option becomes checked.
        /// </summary>
        public enum ImageStepFocusField
        {
            None,
            Image,
            Duration
        }

        private readonly IUserInteraction userInteraction;
        private readonly IAutomaticScriptImageStepContext context;
        private readonly IOpenFileDialog openFileDialog;

        /// <summary>
        /// Image type of the last filled or picked image, Nothing after a reset; GetImageType reads
        /// it when the model is built.
        /// </summary>
        private Maybe<ImageType> currentImageType;

        private ImageStepFocusField _focusedElement;
        private string _base64image;
        private bool _isDurationChecked;
        private bool _isPermanentChecked;
        private string _duration;
        private string _durationThresholdsText;
        /// <summary>
        /// DurationMin and DurationMax bound the accepted duration in DurationIsInvalid; each fill
        /// copies them from ImageStep.
        /// </summary>
        private TimeSpan _durationMin;
        private TimeSpan _durationMax;

        private IRelayCommand _selectImagePath;

        public ImageStepViewModel(string title,
                                        string iconFileName,
                                        IUserInteraction userInteraction,
                                        IAutomaticScriptImageStepContext automaticScriptImageStepContext,
                                        IOpenFileDialog openFileDialog)
            : base(title, iconFileName, "")
        {
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
            this.context = automaticScriptImageStepContext ?? throw new ArgumentNullException(nameof(automaticScriptImageStepContext));
            this.openFileDialog = openFileDialog ?? throw new ArgumentNullException(nameof(openFileDialog));

            // Goes through the property setters, so the view starts with an empty image, the
            // default duration and focus on the image field.
            ResetProperties();
        }

        public string ImageText => Resources.Image;
        public string AcceptedImageFormatsMessageText => Resources.AcceptedImageFormatsMessage;
        public string EditIcon => "pack://application:,,,/Themes/Icons/edit_brown.png";
        public string ImagePlaceHolder => "pack://application:,,,/Themes/Images/image_placeholder.png";
        public string EditImageText => Resources.EditImage;
        public string DisplayDurationText => Resources.DisplayDuration;
        public string DurationText => Resources.Duration;
        public string PermanentText => Resources.Permanent;
        public string PersistentDisplayUntilUserActionText => Resources.PersistentDisplayUntilUserAction;
        public string SecondsAbbreviationText => Resources.SecondsAbbreviation;
        public string SecondsText=> Resources.Seconds;

        public ImageStepFocusField FocusedElement
        {
            get => _focusedElement;
            set
            {
                if (_focusedElement != value)
                {
                    _focusedElement = value;
                    OnPropertyChanged(nameof(FocusedElement));
                }
            }
        }

        public string Base64Image
        {
            get => _base64image;
            set
            {
                if (_base64image != value)
                {
                    _base64image = value;
                    OnPropertyChanged(nameof(Base64Image));
                    // IsImageSet is computed from Base64Image, so its change is raised here as
                    // well; without it, bindings on IsImageSet would not refresh.
                    OnPropertyChanged(nameof(IsImageSet));
                }
            }
        }

        public bool IsImageSet => !string.IsNullOrWhiteSpace(Base64Image);

        public bool IsDurationChecked
        {
            get => _isDurationChecked;
            set
            {
                if (_isDurationChecked != value)
                {
                    _isDurationChecked = value;
                    OnPropertyChanged(nameof(IsDurationChecked));
                    // Only moves focus to the duration input when the option becomes checked;
                    // IsPermanentChecked is not changed here, as the two flags are set together
                    // only in FillDurationFromTimeSpan.
                    SetDuration();
                }
            }
        }

        public bool IsPermanentChecked
        {
            get => _isPermanentChecked;
            set
            {
                if (_isPermanentChecked != value)
                {
                    _isPermanentChecked = value;
                    OnPropertyChanged(nameof(IsPermanentChecked));
                }
            }
        }

        public string Duration
        {
            get => _duration;
            set
            {
                if (_duration != value)
                {
                    _duration = value;
                    OnPropertyChanged(nameof(Duration));
                }
            }
        }

        public string DurationThresholdsText
        {
            get => _durationThresholdsText;
            set
            {
                if (_durationThresholdsText != value)
                {
                    _durationThresholdsText = value;
                    OnPropertyChanged(nameof(DurationThresholdsText));
                }
            }
        }

        public TimeSpan DurationMin
        {
            get => _durationMin;
            set
            {
                if (_durationMin != value)
                {
                    _durationMin = value;
                    OnPropertyChanged(nameof(DurationMin));
                }
            }
        }

        public TimeSpan DurationMax
        {
            get => _durationMax;
            set
            {
                if (_durationMax != value)
                {
                    _durationMax = value;
                    OnPropertyChanged(nameof(DurationMax));
                }
            }
        }

        public IRelayCommand SelectImagePath
        {
            get
            {
                // Created on first access and reused afterwards, so every binding gets the same
                // command instance.
                _selectImagePath ??= new RelayCommand(SelectImagePathMethod);
                return _selectImagePath;
            }
        }

        public override ImageStep ToModel()
        {
            // Validation runs before any ImageStep is built, so an invalid form throws
            // InvalidInputException and no model is returned.
            Validate();
            return GetModelFromProperties();
        }

        private void Validate()
        {
            ValidateImage();
            ValidateDuration();
        }

        private void ValidateImage()
        {
            if (ImageIsInvalid()) throw new InvalidInputException(Resources.InvalidImageField);
        }

        private bool ImageIsInvalid()
        {
            return string.IsNullOrWhiteSpace(Base64Image);
        }

        private void ValidateDuration()
        {
            // The duration text is checked only while the timed option is selected; in permanent
            // mode whatever it holds is ignored.
            if (IsDurationChecked && DurationIsInvalid())
                throw new InvalidInputException(Resources.InvalidDisplayDurationField);
        }

        /// <summary>
        /// Checks in order: empty text, then not a positive integer, then range; the integer check
        /// must come before ToInt below so that parsing only sees text that passed it. Example:
        /// "abc" fails the integer check, while "30" becomes 30 seconds and then fails only if it
        /// lies outside DurationMin..DurationMax.
        /// </summary>
        private bool DurationIsInvalid()
        {
            if (string.IsNullOrWhiteSpace(Duration)) return true;
            if (FieldValidator.InputIsNotAPositiveInteger(Duration)) return true;

            return FieldValidator.TimeSpanIsOutOfRange(TimeSpan.FromSeconds(Duration.ToInt()), DurationMin, DurationMax);
        }

        private ImageStep GetModelFromProperties()
        {
            return new ImageStep(GetImage(), GetImageType(), GetDuration());
        }

        private string GetImage()
        {
            return Base64Image;
        }

        private ImageType GetImageType()
        {
            // Read without a check of its own; the value comes from whichever image was last
            // filled or picked.
            return currentImageType!.Value;
        }

        private Maybe<TimeSpan> GetDuration()
        {
            // Example: with the timed option checked and Duration "45", the model gets 45 seconds;
            // unchecked, it gets Nothing, which a later fill shows as the permanent option.
            return IsDurationChecked ? Maybe<TimeSpan>.From(TimeSpan.FromSeconds(Duration.ToInt()))
                                     : Maybe<TimeSpan>.Nothing;
        }

        public override void ResetProperties()
        {
            FillImageField(string.Empty, Maybe<ImageType>.Nothing);
            // ImageStep.DefaultDuration decides whether a reset form starts timed or permanent.
            FillDurationFromTimeSpan(ImageStep.DefaultDuration);
            // Set last because checking the duration option during the fill may have moved focus
            // to Duration; this puts it back on the image.
            FocusedElement = ImageStepFocusField.Image;
        }

        private void FillImageField(string base64Image, Maybe<ImageType> imageType)
        {
            currentImageType = imageType;
            Base64Image = base64Image;
        }

        private void FillDurationFromTimeSpan(Maybe<TimeSpan> duration)
        {
            // Both flags come from the same HasValue, so after a fill exactly one of them is true.
            // Example: a value of 10 seconds gives a checked timed option and TotalSeconds 10
            // written out as text; Nothing gives an empty Duration with the permanent option
            // checked.
            IsDurationChecked = duration.HasValue;
            IsPermanentChecked = !duration.HasValue;
            Duration = duration.HasValue ? duration.Value.TotalSeconds.ToNonScientificString() : string.Empty;
            DurationMin = ImageStep.DurationMin;
            DurationMax = ImageStep.DurationMax;
            // Built from the bounds just assigned above, so it has to follow them.
            DurationThresholdsText = TimeFormatProvider.GetTimeThresholdsMessageFrom(DurationMin, DurationMax);
        }

        private void SetDuration()
        {
            if (IsDurationChecked)
                FocusedElement = ImageStepFocusField.Duration;
        }

        private void SelectImagePathMethod()
        {
            // Nothing means the dialog returned no path; the current image and type then stay as
            // they were.
            Maybe<string> imagePath = openFileDialog.OpenFileDialog(Resources.SelectAnImage, Resources.ImageFile, context.DefaultFileLocation, context.AllowedFileExtensions);

            if (imagePath.HasValue)
            {
                // If reading the file fails, ConvertImageToBase64 shows an error and returns an
                // empty string, which clears the image; the type below is still derived from the
                // path.
                Base64Image = ConvertImageToBase64(imagePath.Value);
                // Throws ArgumentException for extensions other than png, jpg, jpeg and bmp, after
                // Base64Image has already been assigned.
                currentImageType = GetImageTypeFromFilePath(imagePath.Value);
            }
        }

        private string ConvertImageToBase64(string imagePath)
        {
            try
            {
                return TryConvertImageToBase64(imagePath);
            }
            catch(Exception ex)
            {
                // The raw exception text goes only to the log; the user sees the localized
                // ErrorOnOpeningImageFile message instead, and the empty string returned makes
                // IsImageSet false.
                Log.Critical($"Error converting image to Base64: {ex.Message}");

                ShowExceptionOnDialog(GetExceptionWithAdequateMessageToShow(Resources.ErrorOnOpeningImageFile));

                return string.Empty;
            }
        }

        private Maybe<ImageType> GetImageTypeFromFilePath(string filePath)
        {
            string? extension = Path.GetExtension(filePath);

            // Lower-casing makes the match case-insensitive, so "photo.JPG" maps to Jpg; a path
            // without an extension yields an empty string and reaches the throwing branch.
            return extension?.ToLower() switch
            {
                ".png" => Maybe<ImageType>.From(ImageType.Png),
                ".jpg" => Maybe<ImageType>.From(ImageType.Jpg),
                ".jpeg" => Maybe<ImageType>.From(ImageType.Jpeg),
                ".bmp" => Maybe<ImageType>.From(ImageType.Bmp),
                _ => throw new ArgumentException($"Invalid image type extension: {extension}", nameof(extension))
            };
        }

        private string TryConvertImageToBase64(string imagePath)
        {
            // Reads the whole file into memory before encoding it.
            byte[] imageBytes = File.ReadAllBytes(imagePath);

            return Convert.ToBase64String(imageBytes);
        }

        private void ShowExceptionOnDialog(Exception ex)
        {
            userInteraction.ShowErrorMessageDialog(ex);
        }

        private static Exception GetExceptionWithAdequateMessageToShow(string message)
        {
            // Target-typed new creates a plain Exception carrying only the given message, which
            // the error dialog then displays.
            return new(message);
        }

        public override void UpdateWith(ImageStep imageStep)
        {
            // Takes the stored image and type as given, without any file access; the duration and
            // focus then follow the same path as ResetProperties.
            FillImageField(imageStep.Base64Image, Maybe<ImageType>.From(imageStep.ImageType));
            FillDurationFromTimeSpan(imageStep.Duration);
            FocusedElement = ImageStepFocusField.Image;
        }
    }
}
