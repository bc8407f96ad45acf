/*
 * Checks two things. The source list follows the endpoints stored for its own device. A
 * RelayCommand's parameter reaches its action, and the change is announced. Endpoints is a static
 * dictionary shared by every test, so each test uses its own handle to keep their data apart.
 */
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.CommonVMs.SwitchPCSource;
using Ixtelin.Synapse3.ViewModelCommon;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xunit;

namespace NoaT3ViewModel.Tests
{
    public class SwitchPCSourceTests
    {
        private static SwitchPCSourceVM SourcesOf(int handle)
        {
            return new SwitchPCSourceVM(new SwitchPCSourceAssembler(new PlaybackAudioDeviceClient(),
                new DeviceInfo { Product_ID = 1354, Handle = handle }));
        }

        [Fact]
        public void OnLoadListsTheCurrentDevicesEndpointsAsTheyAreNow()
        {
            PlaybackAudioDeviceClient.Endpoints[101] = new List<string> { "Speakers" };
            // This second device's endpoints must not appear in the list for handle 101.
            PlaybackAudioDeviceClient.Endpoints[102] = new List<string> { "Other device" };
            var sources = SourcesOf(101);

            sources.OnLoad();
            Assert.Equal(new[] { "Speakers" }, sources.PCSources);

            // Changing the stored list after the first load shows that OnLoad reads the endpoints
            // again instead of keeping the earlier copy.
            PlaybackAudioDeviceClient.Endpoints[101].Add("Headset");
            sources.OnLoad();
            Assert.Equal(new[] { "Speakers", "Headset" }, sources.PCSources);
        }

        [Fact]
        public void CommandHandsItsParameterToTheActionAndTheChangeIsAnnounced()
        {
            var sources = SourcesOf(103);
            var announced = new List<string>();
            sources.PropertyChanged += (sender, e) => announced.Add(e.PropertyName);
            var command = new RelayCommand(name => sources.PCSources = new ObservableCollection<string> { (string)name });

            command.Execute("Game");

            Assert.Equal(new[] { "Game" }, sources.PCSources);
            // The PCSources setter raises PropertyChanged exactly once, with the property's name.
            Assert.Equal(new[] { "PCSources" }, announced);
        }
    }
}
