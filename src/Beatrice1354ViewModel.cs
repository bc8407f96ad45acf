/*
 * Backs a device settings screen with a list of saved profiles and per-tab controls for audio,
 * lighting and power saving. A profile service client loads, applies, adds, deletes, duplicates
 * and renames profiles, and device events move the selection when the device switches profile.
 * Profile work runs on the calling thread or the thread pool, while list changes and the busy
 * check box are sent to the UI context. Selecting a tab first loads the profiles and then builds
 * or refreshes that tab's child view models. The Unloaded command detaches the event handlers and
 * releases the clients and child view models.
 */
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Model;
using Ixtelin.Synapse3.NoaT3Model;
using Ixtelin.Synapse3.PowerSavingControlViewModel;
using Ixtelin.Synapse3.SoundNormalizationControlViewModel;
using Ixtelin.Synapse3.VolumeControlViewModel;
using Ixtelin.Synapse3.ViewModelCommon;
using Ixtelin.Synapse3.AudioPropertiesControlViewModel;
using Ixtelin.Synapse3.EqualizerControlViewModel;
using Ixtelin.Synapse3.CommonVMs.SwitchSoundInput;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixtelin.Synapse3.CommonVMs.SwitchPCSource;

namespace Ixtelin.Synapse3.NoaT3ViewModel
{
    public class NoaT3ViewModel : ObservableObjectModel
    {
        /// <summary>
        /// True from construction until the first tab with an index other than -1 is handled; while
        /// set, a new SelectedProfile is stored without being sent to the profile service.
        /// </summary>
        private bool isLoading;
        private VolumeControlVM volumeControlDataContext;
        private SoundNormalizationControlVM soundNormalizationDataContext;
        private AudioPropertiesControlVM audioPropertiesDataContext;
        private EqualizerDynamicControlVM equalizerDataContext;
        private SwitchSoundInputToBluetoothVM switchSoundInputToBluetoothDataContext;
        private BrightnessModel brightnessDataContext;
        private LightingModel lightingDataContext;
        private NoaT3Model.NoaT3Model _NoaT3Model;
        private NoaT3Profile selectedProfile;
        private ProfileControllerClient profileControllerClient;
        private DeviceEventsClient deviceEventsClient;
        /// <summary>
        /// Context that list updates and busy-indicator changes are sent to; it is null while the
        /// constructor's earlier steps run, so those steps touch the UI directly or not at all.
        /// </summary>
        private readonly SynchronizationContext _uiContext;
        /// <summary>
        /// Check box used as the busy indicator; until SetBusyCheckBox is called, every show or
        /// hide request does nothing.
        /// </summary>
        private CheckBox _busyCheckBox;
        private PowerSavingControlVM powerSavingDataContext;
        private SwitchPCSourceVM switchPCSourceDataContext;
        private PlaybackAudioDeviceClient _playbackAudioDeviceClient;
        /// <summary>
        /// Starts at -1, the value TabSelectionChanged ignores, so nothing loads until a real tab
        /// is picked.
        /// </summary>
        private int selectedTabIndex = -1;
        private ObservableCollection<NoaT3Profile> getProfileList = new ObservableCollection<NoaT3Profile>();

        public int SelectedTabIndex
        {
            get
            {
                return selectedTabIndex;
            }
            // Every assignment reruns the tab loading, even when the index is unchanged, so
            // setting the same tab again refreshes its controls.
            set
            {
                selectedTabIndex = value;
                base.OnPropertyChanged<int>("SelectedTabIndex");
                TabSelectionChanged();
            }
        }

        public AudioPropertiesControlVM AudioPropertiesDataContext
        {
            get
            {
                return audioPropertiesDataContext;
            }
            set
            {
                audioPropertiesDataContext = value;
                base.OnPropertyChanged<AudioPropertiesControlVM>("AudioPropertiesDataContext");
            }
        }

        public VolumeControlVM VolumeControlDataContext
        {
            get
            {
                return volumeControlDataContext;
            }
            set
            {
                volumeControlDataContext = value;
                base.OnPropertyChanged<VolumeControlVM>("VolumeControlDataContext");
            }
        }

        public SoundNormalizationControlVM SoundNormalizationDataContext
        {
            get
            {
                return soundNormalizationDataContext;
            }
            set
            {
                soundNormalizationDataContext = value;
                base.OnPropertyChanged<SoundNormalizationControlVM>("SoundNormalizationDataContext");
            }
        }

        public SwitchPCSourceVM SwitchPCSourceDataContext
        {
            get
            {
                return switchPCSourceDataContext;
            }
            set
            {
                switchPCSourceDataContext = value;
                base.OnPropertyChanged<SwitchPCSourceVM>("SwitchPCSourceDataContext");
            }
        }

        public EqualizerDynamicControlVM EqualizerDataContext
        {
            get
            {
                return equalizerDataContext;
            }
            set
            {
                equalizerDataContext = value;
                base.OnPropertyChanged<EqualizerDynamicControlVM>("EqualizerDataContext");
            }
        }

        public SwitchSoundInputToBluetoothVM SwitchSoundInputToBluetoothDataContext
        {
            get { return switchSoundInputToBluetoothDataContext; }
            set
            {
                switchSoundInputToBluetoothDataContext = value;
                base.OnPropertyChanged<SwitchSoundInputToBluetoothVM>("SwitchSoundInputToBluetoothDataContext");
            }
        }


        public BrightnessModel BrightnessDataContext
        {
            get
            {
                // Created on first read without raising a property change, so this getter never
                // returns null.
                if (brightnessDataContext == null)
                {
                    brightnessDataContext = new BrightnessModel();
                }

                return brightnessDataContext;
            }
            set
            {
                brightnessDataContext = value;
                base.OnPropertyChanged<BrightnessModel>("BrightnessDataContext");
            }
        }

        public LightingModel LightingDataContext
        {
            get
            {

                // Created on first read without raising a property change, so this getter never
                // returns null.
                if (lightingDataContext == null)
                {
                    lightingDataContext = new LightingModel();
                }

                return lightingDataContext;
            }
            set
            {
                lightingDataContext = value;
                base.OnPropertyChanged<LightingModel>("LightingDataContext");
            }
        }

        public PowerSavingControlVM PowerSavingDataContext
        {
            get
            {
                return powerSavingDataContext;
            }
            set
            {
                powerSavingDataContext = value;
                OnPropertyChanged(nameof(PowerSavingDataContext));
            }
        }

        public NoaT3Model.NoaT3Model NoaT3Model
        {
            get { return _NoaT3Model; }
            set
            {
                _NoaT3Model = value;
                base.OnPropertyChanged<NoaT3Model.NoaT3Model>("NoaT3Model");
            }
        }


        public NoaT3Profile SelectedProfile
        {
            get
            {
                return selectedProfile;
            }
            // Only a different ProfileId counts as a change; if both profiles have the same id, or
            // both have no DeviceProfile, the old object is kept.
            set
            {
                // Null on either side always replaces the selection, so a search that finds no
                // match clears it.
                if (selectedProfile == null
                     || value == null
                     || selectedProfile.DeviceProfile?.ProfileId != value.DeviceProfile?.ProfileId)
                {
                    selectedProfile = value;
                    if (!isLoading)
                        SelectedProfileChanged();
                    base.OnPropertyChanged<NoaT3Profile>("SelectedProfile");
                }
                else if (!isLoading)
                {
                    SetBusyAnimationVisibility(false);
                }
            }
        }

        public ObservableCollection<NoaT3Profile> GetProfileList
        {
            get { return getProfileList; }
            set
            {
                // Each sort assigns a new collection here, so views bound to this property rebind
                // to the sorted list.
                getProfileList = value;
                base.OnPropertyChanged<ObservableCollection<NoaT3Profile>>("GetProfileList");
            }
        }

        public bool IsEscapeKey { get; set; }

        public ICommand AddProfileCommand { get; set; }
        public ICommand DeleteProfileCommand { get; set; }
        public ICommand DuplicateProfileCommand { get; set; }
        public ICommand EditProfileCommand { get; set; }
        public ICommand UnLoadedCommand { get; set; }

        /// <summary>
        /// Initialization is ordered: isLoading is set first so the placeholder profile assigned
        /// below is stored without reaching the profile service.
        /// </summary>
        public NoaT3ViewModel(SynchronizationContext uiContext)
        {
            isLoading = true;
            Initialize();
            InitializeCommands();
            // Placeholder selection made before any profiles are loaded; LoadProfiles later
            // replaces it with the active profile.
            SelectedProfile = new NoaT3Profile(new Contract.Common.Profile());
            _uiContext = uiContext;
        }

        private void Initialize()
        {
            GetProfileList = new ObservableCollection<NoaT3Profile>();
            profileControllerClient = new ProfileControllerClient();
            deviceEventsClient = DeviceEventsClient.getInstance();
            // Removing each handler before adding it keeps a handler from being attached twice to
            // the shared events client.
            deviceEventsClient.OnProfileChanged -= DeviceEventsClient_OnProfileChanged;
            deviceEventsClient.OnProfileChanged += DeviceEventsClient_OnProfileChanged;
            deviceEventsClient.OnAudioEndpointsChanged -= DeviceEventsClient_OnAudioEndpointsChanged;
            deviceEventsClient.OnAudioEndpointsChanged += DeviceEventsClient_OnAudioEndpointsChanged;
        }

        private void InitializeCommands()
        {
            AddProfileCommand = new RelayCommand(AddProfile);
            DeleteProfileCommand = new RelayCommand(DeleteProfile);
            DuplicateProfileCommand = new RelayCommand(DuplicateProfile);
            EditProfileCommand = new RelayCommand(RenameProfile);
            UnLoadedCommand = new RelayCommand(Unloaded);
        }

        private void TabSelectionChanged()
        {
            // -1 means no tab is selected, and it is the starting value.
            if (SelectedTabIndex == -1) return;
            // Profiles are fetched only while the list is empty, so switching tabs after the first
            // load reuses the list.
            if (GetProfileList.Count == 0)
                LoadProfiles();
            LoadControlsForSelectedTab();
            // Cleared only after the first load, so the active profile found by LoadProfiles is
            // selected without being sent back to the service.
            isLoading = false;
        }

        private void LoadControlsForSelectedTab()
        {
            switch (SelectedTabIndex)
            {
                case (int)TabIndexEnum.AudioTab:
                    LoadAudioControls();
                    break;
                case (int)TabIndexEnum.LightingTab:
                    LoadLightingControls();
                    break;
                case (int)TabIndexEnum.PowerSavingTab:
                    LoadPowerControls();
                    break;
                // Any index the enum cases do not match falls back to the audio tab.
                default:
                    LoadAudioControls();
                    break;
            }
        }

        private void LoadPowerControls()
        {
            // Nothing is built while there is no current device or its Product_ID is 0.
            if (ApplicationSetting._instance.CurrentDevice != null &&
                ApplicationSetting._instance.CurrentDevice.Product_ID != 0)
            {
                // Built with its level list on first visit; later visits only refresh the existing
                // view model.
                if (PowerSavingDataContext == null)
                {
                    var powerSavingData = new PowerSavingControlVM();

                    powerSavingData.PowerSavingLevels = new List<int>() { 15, 30, 45 };

                    PowerSavingDataContext = powerSavingData;
                }
                else
                {
                    PowerSavingDataContext.OnLoad();
                }
            }
        }

        public string GetNoaT3ImageURL()
        {
            // Assumes a current device is set; a null CurrentDevice throws when Edition_ID is
            // read.
            DeviceInfo deviceInfo = ApplicationSetting._instance.CurrentDevice;
            // The edition id picks both the resource assembly and the image file, e.g. Edition_ID
            // 2 gives the assembly Ixtelin.Synapse3_1354_2.Resources and the image 1354_2_0.png.
            return string.Format("pack://application:,,,/Ixtelin.Synapse3_1354_{0}.Resources;component/Images/1354_{1}_0.png", deviceInfo.Edition_ID, deviceInfo.Edition_ID);
        }

        private void DeviceEventsClient_OnAudioEndpointsChanged(Contract.Common.Device obj)
        {
            // Refreshes the PC source list only while the audio tab's view model exists; after
            // Unloaded it is null and the event is ignored.
            SwitchPCSourceDataContext?.OnLoad();
        }

        private void LoadAudioControls()
        {
            // Same device guard as the power tab: no device, or Product_ID 0, leaves every audio
            // view model as it is.
            if (ApplicationSetting._instance.CurrentDevice != null &&
                ApplicationSetting._instance.CurrentDevice.Product_ID != 0)
            {
                // The audio properties view model is created once and is not refreshed on later
                // visits.
                if (AudioPropertiesDataContext == null)
                {
                    AudioPropertiesDataContext = new AudioPropertiesControlVM();
                }
                if (VolumeControlDataContext == null)
                {
                    VolumeControlDataContext = new VolumeControlVM();
                }
                else
                {
                    VolumeControlDataContext.OnLoad();
                }

                if (SoundNormalizationDataContext == null)
                {
                    SoundNormalizationDataContext = new SoundNormalizationControlVM();
                }
                else
                {
                    soundNormalizationDataContext.OnLoad();
                }

                // The playback client is created together with the view model and handed to it
                // through the assembler; Unloaded disposes both together.
                if (SwitchPCSourceDataContext == null)
                {
                    _playbackAudioDeviceClient = new PlaybackAudioDeviceClient();
                    var assembler = new SwitchPCSourceAssembler(_playbackAudioDeviceClient,
                        ApplicationSetting._instance.CurrentDevice);
                    SwitchPCSourceDataContext = new SwitchPCSourceVM(assembler);
                }
                // Called both right after creation and on every later visit, so the source list is
                // always read again.
                SwitchPCSourceDataContext.OnLoad();

                if (EqualizerDataContext == null)
                {
                    EqualizerDataContext = new EqualizerDynamicControlVM(-10, 10, 2, false)
                    {
                        IsCustomBandsVisible = true,
                    };
                }
                else
                {
                    EqualizerDataContext.OnLoad();
                }

                // Created once and not refreshed on later visits.
                if (SwitchSoundInputToBluetoothDataContext == null)
                {
                    SwitchSoundInputToBluetoothDataContext = new SwitchSoundInputToBluetoothVM();
                }
            }
        }

        private void LoadLightingControls()
        {
            // The getters create both models when their fields are null, so these checks see
            // instances already built.
            if (BrightnessDataContext == null)
            {
                BrightnessDataContext = new BrightnessModel();
            }
            if (LightingDataContext == null)
            {
                LightingDataContext = new LightingModel();
            }
        }

        //For Language specific changes of EQ
        public void LanguageChanged()
        {
            if (EqualizerDataContext != null)
            {
                // Reloading the equalizer lets it rebuild its text for the new language; nothing
                // happens before the audio tab has built it.
                EqualizerDataContext.OnLoad();
            }
        }

        /// <summary>
        /// Teardown order matters: handlers are detached first so device events no longer reach
        /// this object, then each child is unloaded before its reference is cleared.
        /// </summary>
        private void Unloaded(object obj)
        {
            deviceEventsClient.OnProfileChanged -= DeviceEventsClient_OnProfileChanged;
            deviceEventsClient.OnAudioEndpointsChanged -= DeviceEventsClient_OnAudioEndpointsChanged;
            // With the client null, ReloadProfiles does nothing until a new view model is created.
            profileControllerClient?.Dispose();
            profileControllerClient = null;

            // Unload is called through the field, before the field is cleared a few lines below.
            soundNormalizationDataContext?.Unload();
            EqualizerDataContext?.Unload();
            EqualizerDataContext = null;

            AudioPropertiesDataContext?.Unload();
            AudioPropertiesDataContext = null;
            soundNormalizationDataContext = null;
            _playbackAudioDeviceClient?.Dispose();
            _playbackAudioDeviceClient = null;
            // Its assembler holds the disposed client, so the next audio-tab visit builds a new one.
            SwitchPCSourceDataContext = null;
            SwitchSoundInputToBluetoothDataContext?.Unload();
            SwitchSoundInputToBluetoothDataContext = null;

            EqualizerDataContext = null;

            // The brightness and lighting models are not released here and are reused on a later
            // lighting tab visit.
            PowerSavingDataContext?.Unload();
            PowerSavingDataContext = null;
        }

        /// <summary>
        /// Service calls run on the calling thread; the list is filled on the UI context, and
        /// because Send waits for it, SelectedProfile is already set when it is read below.
        /// </summary>
        private void LoadProfiles()
        {
            SetBusyAnimationVisibility(true);
            var applicationSetting = ApplicationSetting.GetApplicationSettingInstance();
            var deviceInfo = applicationSetting.CurrentDevice;
            // Both the profile list and the active profile are looked up by the current device's
            // handle.
            var profileList = profileControllerClient.GetProfilesByDeviceHandle(deviceInfo.Handle);
            var activeProfile = profileControllerClient.GetActiveProfileByDeviceHandle(deviceInfo.Handle);
            PutOnUiThread(() =>
            {
                foreach (var profile in profileList)
                {
                    NoaT3Profile beatriceProfile = new NoaT3Profile(profile);
                    GetProfileList.Add(beatriceProfile);
                }
                // Sorting yields a new collection, so SelectedProfile must be searched in the
                // sorted list, not the old one.
                GetProfileList = GetProfileList.Sort();
                // If no profile matches the active id, the selection becomes null and
                // ActiveProfile below is left unchanged.
                SelectedProfile = GetProfileList.FirstOrDefault(t => t.DeviceProfile.ProfileId == activeProfile.ProfileId);
                SetBusyAnimationVisibility(false);
            });
            // The application-wide active profile is stored here, since while isLoading is set the
            // setter does not call SelectedProfileChanged, which would otherwise store it.
            if (SelectedProfile != null)
                ApplicationSetting._instance.ActiveProfile = SelectedProfile.DeviceProfile;
        }
        /// <summary>
        /// Refreshes the list after the service's profiles change; it does nothing in basic mode or
        /// after Unloaded has cleared the client.
        /// </summary>
        public void ReloadProfiles()
        {
            if ((!ApplicationSetting.GetApplicationSettingInstance().IsBasicMode) && profileControllerClient != null)
            {
                SetBusyAnimationVisibility(true);
                var deviceInfo = ApplicationSetting.GetApplicationSettingInstance().CurrentDevice;
                var profileList = profileControllerClient.GetProfilesByDeviceHandle(deviceInfo.Handle);
                var activeProfile = profileControllerClient.GetActiveProfileByDeviceHandle(deviceInfo.Handle);
                PutOnUiThread(() =>
                {
                    // Only profiles not already in the list, as judged by the Profile type's own
                    // equality, are added; profiles missing from the service stay in the list.
                    foreach (var profile in profileList.Except(GetProfileList.Select(x => x.DeviceProfile)).ToList())
                    {
                        NoaT3Profile beatriceProfile = new NoaT3Profile(profile);
                        GetProfileList.Add(beatriceProfile);
                    }
                    GetProfileList = GetProfileList.Sort();
                    // The busy indicator shown above is hidden by the setter: same id goes through
                    // the setter's else branch, a new id through SelectedProfileChanged.
                    SelectedProfile = GetProfileList.FirstOrDefault(t => t.DeviceProfile.ProfileId == activeProfile.ProfileId);
                });
                if (SelectedProfile != null)
                    ApplicationSetting._instance.ActiveProfile = SelectedProfile.DeviceProfile;
            }
        }

        /// <summary>
        /// Sends the selected profile to the service and reloads the current tab's controls so they
        /// show that profile's values.
        /// </summary>
        public void SelectedProfileChanged()
        {
            SetBusyAnimationVisibility(true);
            if (SelectedProfile == null)
            {
                SetBusyAnimationVisibility(false);
                return;
            }
            // A profile with an empty or null name is not applied; the busy indicator is hidden
            // and the method stops.
            if (SelectedProfile != null
                && SelectedProfile.DeviceProfile != null
                && string.IsNullOrEmpty(SelectedProfile.DeviceProfile.Name))
            {
                SetBusyAnimationVisibility(false);
                return;
            }
            ApplicationSetting._instance.ActiveProfile = SelectedProfile.DeviceProfile;
            Contract.Common.Profile profile = new Contract.Common.Profile();

            profile.Device =
                    UtilityFunctions.ConvertDevice(
                        ApplicationSetting.GetApplicationSettingInstance().CurrentDevice);

            // The profile sent to the service is the selected profile's own DeviceProfile object.
            profile = SelectedProfile.DeviceProfile;

            profileControllerClient.Set(profile);
            // The child view models read their values again after the service has switched
            // profile.
            LoadControlsForSelectedTab();
            SetBusyAnimationVisibility(false);
        }

        /// <summary>
        /// Runs on the thread pool; the list is changed on the UI context, while SelectedProfile is
        /// assigned from the pool thread, so SelectedProfileChanged and the tab reload run there
        /// too.
        /// </summary>
        private void AddProfile(object obj)
        {
            Task.Run(() =>
            {
                SetBusyAnimationVisibility(true);
                var deviceInfo = UtilityFunctions.ConvertDevice(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice);

                var profile = profileControllerClient.Add(deviceInfo);

                // An empty or null name from the service is treated as a failed add, and the list
                // is left unchanged.
                if (string.IsNullOrEmpty(profile.Name))
                {
                    SetBusyAnimationVisibility(false);
                    return;
                }

                NoaT3Profile beatriceProfile = new NoaT3Profile(profile);

                PutOnUiThread(() =>
                {
                    GetProfileList.Add(beatriceProfile);
                    GetProfileList = GetProfileList.Sort();
                });

                // The new profile has a new id, so the setter applies it through
                // SelectedProfileChanged, which hides the busy indicator.
                SelectedProfile = beatriceProfile;
            });
        }

        private void DeleteProfile(object obj)
        {
            Task.Run(() =>
            {
                SetBusyAnimationVisibility(true);
                // Captured before the delete, because selecting the new active profile below
                // replaces SelectedProfile.
                var profileToBeDeleted = SelectedProfile;
                // With no selection the service is not called and the delete counts as failed.
                var isDeleteSuccess = profileToBeDeleted != null && profileControllerClient.Delete(profileToBeDeleted.DeviceProfile);
                if (!isDeleteSuccess)
                {
                    SetBusyAnimationVisibility(false);
                    return;
                }

                var deviceInfo = UtilityFunctions.ConvertDevice(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice);
                var activeProfile = profileControllerClient.GetActiveProfileByDeviceHandle(deviceInfo.Handle);

                // If the service returns an active profile with an empty or null name, the deleted
                // profile stays in the list.
                if (string.IsNullOrEmpty(activeProfile.Name))
                {
                    SetBusyAnimationVisibility(false);
                    return;
                }
                PutOnUiThread(() =>
                {
                    // The new active profile is selected before the deleted one is removed, so the
                    // selection never points at the removed entry.
                    SelectedProfile = GetProfileList.FirstOrDefault(t => t.DeviceProfile.ProfileId == activeProfile.ProfileId);
                    GetProfileList.Remove(profileToBeDeleted);
                    GetProfileList = GetProfileList.Sort();
                });

            });
        }

        /// <summary>
        /// Same flow as AddProfile, but copies the selected profile; the service result is added
        /// without a name check.
        /// </summary>
        private void DuplicateProfile(object obj)
        {
            Task.Run(() =>
            {
                SetBusyAnimationVisibility(true);
                var deviceProfile = SelectedProfile?.DeviceProfile;

                if (deviceProfile == null)
                {
                    SetBusyAnimationVisibility(false);
                    return;
                }

                var profile = profileControllerClient.Duplicate(deviceProfile);

                NoaT3Profile beatriceProfile = new NoaT3Profile(profile);
                PutOnUiThread(() =>
                {
                    GetProfileList.Add(beatriceProfile);
                    GetProfileList = GetProfileList.Sort();
                });
                SelectedProfile = beatriceProfile;
            });
        }

        /// <summary>
        /// The command parameter must be a string; a null or non-string parameter makes Trim throw
        /// inside the task.
        /// </summary>
        private void RenameProfile(object obj)
        {
            Task.Run(() =>
            {
                SetBusyAnimationVisibility(true);
                var newName = (obj as string).Trim();

                // The rename is dropped when the name is empty, the edit was cancelled with
                // Escape, no profile is selected, or another profile already has exactly this
                // name (case-sensitive).
                if (string.IsNullOrEmpty(newName) || IsEscapeKey || SelectedProfile == null
                    || GetProfileList.FirstOrDefault(p => p.DeviceProfile.Name.Equals(newName)) != null)
                {
                    // Reset so the next edit is not dropped because of an earlier Escape.
                    IsEscapeKey = false;
                    SetBusyAnimationVisibility(false);
                    return;
                }

                var profileToBeRenamed = SelectedProfile;
                var oldName = profileToBeRenamed.DeviceProfile.Name;
                var oldNameLocal = profileToBeRenamed.ProfileNameLocal;
                // Both the device name and the local display name are set before the service call,
                // as sorting uses the local name; a failed rename puts the old names back.
                profileToBeRenamed.DeviceProfile.Name = newName;
                profileToBeRenamed.ProfileNameLocal = newName;
                // Sends the profile object whose names were just changed; false means the service
                // refused the rename.
                var isRenameSuccess = profileControllerClient.Rename(profileToBeRenamed.DeviceProfile);

                if (!isRenameSuccess)
                {
                    profileToBeRenamed.DeviceProfile.Name = oldName;
                    profileToBeRenamed.ProfileNameLocal = oldNameLocal;
                    SetBusyAnimationVisibility(false);
                    return;
                }
                PutOnUiThread(() =>
                {
                    // Re-sorting moves the renamed profile to its new position by local name.
                    GetProfileList = GetProfileList.Sort();
                    // The id matches the current selection, so the setter keeps the object and its
                    // else branch hides the busy indicator.
                    SelectedProfile = GetProfileList.FirstOrDefault(t => t.DeviceProfile.ProfileId == profileToBeRenamed.DeviceProfile.ProfileId);
                });
                IsEscapeKey = false;
            });
        }

        /// <summary>
        /// Moves the selection to the profile the device reports by id; an id not in the list
        /// clears the selection.
        /// </summary>
        private void DeviceEventsClient_OnProfileChanged(Contract.Common.Device device, Guid guid)
        {
            // Uses the application dispatcher rather than the stored context, and Invoke waits
            // until the selection has been set.
            Application.Current.Dispatcher.Invoke(() =>
            {
                SelectedProfile = GetProfileList.FirstOrDefault(t => t.DeviceProfile.ProfileId == guid);
            });
        }
        public void SetBusyCheckBox(CheckBox busyCheckbox)
        {
            _busyCheckBox = busyCheckbox;
        }

        /// <summary>
        /// Send waits until the UI thread has changed the visibility. Hidden, rather than
        /// Collapsed, keeps the check box's layout space.
        /// </summary>
        private void SetBusyAnimationVisibility(bool showBusyAnimation)
        {
            if (_uiContext != null && _busyCheckBox != null)
            {
                _uiContext.Send(t =>
                {
                    _busyCheckBox.Visibility = showBusyAnimation ? Visibility.Visible : Visibility.Hidden;
                }, null);
            }
        }

        /// <summary>
        /// Without a UI context the action runs inline on the caller's thread; with one, Send
        /// blocks until the UI thread has finished it.
        /// </summary>
        private void PutOnUiThread(Action action)
        {
            if (_uiContext == null)
            {
                action();
                return;
            }
            _uiContext.Send(t =>
            {
                action();
            }, null);
        }
    }

    internal static class ProfileComparer
    {
        /// <summary>
        /// Returns a new collection ordered by ProfileNameLocal using the default string comparer;
        /// a null or empty collection is returned as the same instance. For example, the names "b"
        /// and "A" come back as "A", "b". OrderBy is stable, so profiles with equal names keep
        /// their order.
        /// </summary>
        public static ObservableCollection<NoaT3Profile> Sort(this ObservableCollection<NoaT3Profile> collection)
        {
            if (collection != null && collection.Any())
            {
                return new ObservableCollection<NoaT3Profile>(collection.OrderBy(o => o.ProfileNameLocal));
            }
            return collection;
        }
    }
}
