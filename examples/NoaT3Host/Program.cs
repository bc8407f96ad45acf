/*
 * Drives the page's view model from the console. Main sets the current device and builds a WPF
 * Application and the view model on that application's dispatcher. A background thread reads lines
 * and hands each one to the dispatcher, so commands run on the UI thread in input order. Run
 * applies one command, then prints the profiles with the selected one starred, the busy box's
 * visibility and the PC sources.
 */
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.NoaT3Model;
using Ixtelin.Synapse3.NoaT3ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace NoaT3Host
{
    /// <summary>
    /// Does the host app's part for the NoaT3 page: runs the view model on a WPF dispatcher and
    /// turns each typed line into the binding the page would use.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// WPF needs the thread that creates the Application and the CheckBox to be a
        /// single-threaded apartment.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            // The first argument sets the edition id, or 1 when there is none; a non-numeric
            // argument makes int.Parse throw at startup.
            ApplicationSetting._instance.CurrentDevice = new DeviceInfo
            {
                Product_ID = 1354,
                Handle = 1,
                Edition_ID = args.Length > 0 ? int.Parse(args[0]) : 1
            };
            var app = new Application();
            var busyCheckBox = new CheckBox();
            // The context is bound to the app's dispatcher, the same thread that Run executes on.
            var viewModel = new NoaT3ViewModel(new DispatcherSynchronizationContext(app.Dispatcher));
            viewModel.SetBusyCheckBox(busyCheckBox);

            // Console.ReadLine blocks, so input is read here while the main thread pumps the
            // dispatcher in app.Run.
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    // Invoke waits for Run to finish, so the lambda reads line before the next
                    // ReadLine overwrites it.
                    app.Dispatcher.Invoke(() => Run(viewModel, busyCheckBox, line));
                }
                // ReadLine returns null at end of input; shutting down the dispatcher lets app.Run
                // return and Main end.
                app.Dispatcher.InvokeShutdown();
            }).Start();
            app.Run();
        }

        private static void Run(NoaT3ViewModel viewModel, CheckBox busyCheckBox, string line)
        {
            // Splits at the first space only, so "rename My Game" gives "rename" and "My Game"; a
            // blank line gives an empty command, which falls to the help text.
            var parts = line.Trim().Split(new[] { ' ' }, 2);
            var argument = parts.Length > 1 ? parts[1] : "";
            // The device carries only the current handle and serves as event sender and endpoint
            // key.
            var device = UtilityFunctions.ConvertDevice(ApplicationSetting._instance.CurrentDevice);
            switch (parts[0])
            {
                case "tab":
                    viewModel.SelectedTabIndex = int.Parse(argument);
                    break;
                case "select":
                    // An unknown name sets the selection to null.
                    viewModel.SelectedProfile = Find(viewModel, argument);
                    break;
                case "add":
                    viewModel.AddProfileCommand.Execute(null);
                    break;
                case "duplicate":
                    viewModel.DuplicateProfileCommand.Execute(null);
                    break;
                case "delete":
                    viewModel.DeleteProfileCommand.Execute(null);
                    break;
                case "rename":
                    viewModel.EditProfileCommand.Execute(argument);
                    break;
                case "escape":
                    viewModel.IsEscapeKey = true;
                    break;
                case "reload":
                    viewModel.ReloadProfiles();
                    break;
                case "language":
                    viewModel.LanguageChanged();
                    break;
                case "image":
                    Console.WriteLine(viewModel.GetNoaT3ImageURL());
                    break;
                case "device-profile":
                    // A name not in the list sends an id the page does not know.
                    DeviceEventsClient.getInstance().RaiseProfileChanged(device,
                        Find(viewModel, argument)?.DeviceProfile.ProfileId ?? Guid.Empty);
                    break;
                case "endpoint":
                    // Creates the device's list on first use. Each call appends one name,
                    // duplicates included, then raises the change event.
                    if (!PlaybackAudioDeviceClient.Endpoints.ContainsKey(device.Handle))
                    {
                        PlaybackAudioDeviceClient.Endpoints[device.Handle] = new List<string>();
                    }
                    PlaybackAudioDeviceClient.Endpoints[device.Handle].Add(argument);
                    DeviceEventsClient.getInstance().RaiseAudioEndpointsChanged(device);
                    break;
                case "unload":
                    viewModel.UnLoadedCommand.Execute(null);
                    break;
                case "list":
                    break;
                default:
                    Console.WriteLine("commands: tab N, select NAME, add, duplicate, delete, rename NAME, escape, reload, "
                        + "language, image, device-profile NAME, endpoint NAME, unload, list");
                    // Returns before the listing, so unknown input prints only the help.
                    return;
            }

            // NoaT3Profile has no == overload, so only the exact instance held as SelectedProfile
            // is starred.
            foreach (var profile in viewModel.GetProfileList)
            {
                Console.WriteLine((profile == viewModel.SelectedProfile ? "* " : "  ") + profile.ProfileNameLocal);
            }
            Console.WriteLine("busy: " + busyCheckBox.Visibility);
            // A null data context prints an empty list instead of throwing.
            Console.WriteLine("PC sources: " + string.Join(", ",
                viewModel.SwitchPCSourceDataContext?.PCSources ?? Enumerable.Empty<string>()));
        }

        private static NoaT3Profile Find(NoaT3ViewModel viewModel, string name)
        {
            // Exact, case-sensitive match on the shown name. With duplicate names the first wins,
            // and no match gives null.
            return viewModel.GetProfileList.FirstOrDefault(p => p.ProfileNameLocal == name);
        }
    }
}
