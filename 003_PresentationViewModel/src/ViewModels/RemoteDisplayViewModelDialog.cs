/*
 * Shows a device's remote screen in a popup and lets the user zoom it between three sizes. Show
 * starts streaming for the device, resets the size and opens the popup. Frames from IRemoteDisplay
 * update the bound image, and failures or a lost connection of the shown device close the popup,
 * stopping the stream first. The zoom commands receive the popup's size as a parameter, from which
 * a maximum display size is recomputed. Changes to CurrentDisplaySize re-query whether each zoom
 * command is available.
 */
using Common.Logging;
using CommunityToolkit.Mvvm.Input;
using Domain.Application.Services;
using Presentation.ViewModel.Events;
using Presentation.ViewModel.ViewModels.Common;
using System;
using System.Windows.Input;

namespace Presentation.ViewModel.ViewModels
{
    public class RemoteDisplayViewModelDialog : DialogViewModel, IRemoteDisplayDialog
    {
        /// <summary>
        /// Largest fraction of the popup's width and height the display may take when zoomed in.
        /// </summary>
        private const double MaxScaleFactor = 0.82;
        /// <summary>
        /// Middle zoom step and the size restored on every Show; its proportions also fix the
        /// aspect ratio used by SetMaxSize.
        /// </summary>
        private readonly ContainerSize DefaultDisplaySize = new ContainerSize(760, 460);
        private readonly ContainerSize MinimumDisplaySize = new ContainerSize(620, 380);

        private readonly IUserInteraction userInteraction;
        private readonly IEventSubscriber eventSubscriber;
        private readonly IRemoteDisplay remoteDisplay;
        private Domain.Models.Device currentDevice;

        /// <summary>
        /// Computed by SetMaxSize from the latest popup size; stays null until a zoom command
        /// receives a non-null popup size.
        /// </summary>
        private ContainerSize maximumDisplaySize;

        #region Propeties and Acessors

        public static string ZoomInIcon => GetIcon("zoom_in_171a1f.svg");
        public static string ZoomOutIcon => GetIcon("zoom_out_171a1f.svg");

        public string ImagesAreBeingUploaded { get => Languages.Resources.ImagesAreBeingUploaded; }
        public string ClickOutsideTheRemoteViewToExitThisMode { get => Languages.Resources.ClickOutsideTheRemoteViewToExitThisMode; }
        public static string ZoomInText { get => Languages.Resources.ZoomIn; }
        public static string ZoomOutText { get => Languages.Resources.ZoomOut; }

        private string _remoteDisplayImage;

        public string RemoteDisplayImage
        {
            get => _remoteDisplayImage;
            internal set
            {
                if (_remoteDisplayImage != value)
                {
                    _remoteDisplayImage = value;
                    OnPropertyChanged(nameof(RemoteDisplayImage));
                }
            }
        }

        private bool _remoteDisplayImageVisibility;

        public bool RemoteDisplayImageVisibility
        {
            get => _remoteDisplayImageVisibility;
            internal set
            {
                if (_remoteDisplayImageVisibility != value)
                {
                    _remoteDisplayImageVisibility = value;
                    OnPropertyChanged(nameof(RemoteDisplayImageVisibility));
                }
            }
        }

        private ContainerSize _currentDislpaySize;
        public ContainerSize CurrentDisplaySize
        {
            get => _currentDislpaySize;
            // Notifies both zoom commands, because their availability depends on the current size.
            set
            {
                if (_currentDislpaySize != value)
                {
                    _currentDislpaySize = value;
                    OnPropertyChanged(nameof(CurrentDisplaySize));
                    ZoomIn.NotifyCanExecuteChanged();
                    ZoomOut.NotifyCanExecuteChanged();
                }
            }
        }

        private IRelayCommand<ContainerSize> _zoomIn;
        public IRelayCommand<ContainerSize> ZoomIn
        {
            get
            {
                if (_zoomIn == null)
                    _zoomIn = new RelayCommand<ContainerSize>(ZoomInDisplay, CanZoomIn);

                return _zoomIn;
            }
        }

        private IRelayCommand<ContainerSize> _zoomOut;
        public IRelayCommand<ContainerSize> ZoomOut
        {
            get
            {
                if (_zoomOut == null)
                    _zoomOut = new RelayCommand<ContainerSize>(ZoomOutDisplay, CanZoomOut);

                return _zoomOut;
            }
        }

        private ICommand _close;

        public ICommand Close
        {
            get
            {
                if (_close == null)
                    _close = new RelayCommand(CloseWindow);
                return _close;
            }
        }

        #endregion

        #region Constructors

        public RemoteDisplayViewModelDialog(IUserInteraction userInteraction, IEventSubscriber eventSubscriber, IRemoteDisplay remoteDisplay)
        {
            this.userInteraction = userInteraction ?? throw new ArgumentNullException(nameof(userInteraction));
            this.eventSubscriber = eventSubscriber ?? throw new ArgumentNullException(nameof(eventSubscriber));
            this.remoteDisplay = remoteDisplay ?? throw new ArgumentNullException(nameof(remoteDisplay));

            Subscribe();
        }

        private void Subscribe()
        {
            // Closes the popup when the device it shows loses connection.
            eventSubscriber.Subscribe<DeviceLostConnectionEvent>(OnDeviceLostConnection);
            // The frame and failure handlers are added once here, not on every Show.
            remoteDisplay.RemoteDisplayImageChanged += Refresh;
            remoteDisplay.FailedRemoteDisplayEventArgs += HandleErrors;
        }

        #endregion

        #region Event Helpers

        private void OnDeviceLostConnection(DeviceLostConnectionEvent e)
        {
            // Ignores connection losses of other devices; only the device passed to the last Show
            // closes the popup.
            if (e.Device.Equals(currentDevice))
                CloseWindow();
        }

        #endregion

        void IRemoteDisplayDialog.Show(Domain.Models.Device device)
        {
            // The device is remembered so the connection-loss and failure handlers can check it;
            // the size resets to the default on each opening.
            currentDevice = device;
            remoteDisplay.StartRemote(currentDevice);
            SetDisplaySize(DefaultDisplaySize);
            userInteraction.ShowPopup(this);
        }

        private void SetDisplaySize(ContainerSize displaySize)
        {
            // A null size falls back to the default.
            CurrentDisplaySize = displaySize ?? DefaultDisplaySize;
        }

        private void CloseWindow()
        {
            // Streaming is stopped before the close request is raised.
            StopRemote();
            CloseDialog();
        }

        private void Refresh(object sender, Domain.Application.Services.RemoteDisplayImageEventArgs e)
        {
            // A null or empty frame hides the image but keeps the last image string; a non-empty
            // one replaces it and makes it visible.
            if (!string.IsNullOrEmpty(e.ImageInBase64))
            {
                RemoteDisplayImage = e.ImageInBase64;
                RemoteDisplayImageVisibility = true;
            }
            else
            {
                RemoteDisplayImageVisibility = false;
            }
        }

        private void HandleErrors(object sender, Domain.Application.Services.FailedRemoteDisplayEventArgs e)
        {
            try
            {
                // Closes only while the shown device still reports a connection. Any exception
                // here, such as currentDevice being null before the first Show, falls back to just
                // stopping the stream.
                if (currentDevice.IsConnected)
                {
                    CloseWindow();
                }
            }
            catch (Exception)
            {
                StopRemote();
            }
        }

        private void StopRemote()
        {
            // If stopping throws, the exception is swallowed and the dialog is closed anyway.
            try
            {
                remoteDisplay.StopRemote();
            }
            catch (Exception)
            {
                CloseDialog();
            }
        }

        private bool CanZoomIn(ContainerSize popupSize)
        {
            // With no popup size there is nothing to measure, so the command stays enabled.
            if (popupSize == null)
                return true;
            SetMaxSize(popupSize);
            // Zoom in is disabled once the display is at the maximum just computed for this popup.
            return CurrentDisplaySize != null && CurrentDisplaySize != maximumDisplaySize;
        }

        private void ZoomInDisplay(ContainerSize popupSize)
        {
            SetMaxSize(popupSize);
            // Steps up one size: the minimum goes to the default, and any other size goes straight
            // to the maximum.
            if (CurrentDisplaySize == MinimumDisplaySize)
            {
                SetDisplaySize(DefaultDisplaySize);
            }
            else
            {
                SetDisplaySize(maximumDisplaySize);
            }
        }

        private bool CanZoomOut(ContainerSize popupSize)
        {
            if (popupSize == null)
                return true;
            SetMaxSize(popupSize);
            return CurrentDisplaySize != null && CurrentDisplaySize != MinimumDisplaySize;
        }

        private void ZoomOutDisplay(ContainerSize popupSize)
        {
            // Steps down one size: the maximum goes to the default, and any other size goes to the
            // minimum. It reuses maximumDisplaySize from the last SetMaxSize call instead of
            // recomputing it from popupSize.
            if (CurrentDisplaySize == maximumDisplaySize)
            {
                SetDisplaySize(DefaultDisplaySize);
            }
            else
            {
                SetDisplaySize(MinimumDisplaySize);
            }
        }

        private void SetMaxSize(ContainerSize popupSize)
        {
            // Fits the default aspect ratio inside 82% of the popup, trying the width first and
            // then the height if the result is too tall. For example, if Ratio is 760/460 ≈ 1.652
            // and the popup is 1000×500, a width of 820 gives a height of about 496.3. That is
            // above 410, so the height becomes 410 and the width about 677.4.
            double aspectRatio = DefaultDisplaySize.Ratio;
            double width = popupSize.Width * MaxScaleFactor;
            double height = width / aspectRatio;

            if (height > popupSize.Height * MaxScaleFactor)
            {
                height = popupSize.Height * MaxScaleFactor;
                width = height * aspectRatio;
            }

            maximumDisplaySize = new ContainerSize(width, height);
        }
    }
}
