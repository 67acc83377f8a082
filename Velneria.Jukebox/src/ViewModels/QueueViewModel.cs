/*
 * Keeps QueueItems, the bound list of queue tracks, in step with the queue playlist. UpdateTracks
 * rebuilds it from the music service, while the add and remove event handlers patch it and
 * renumber positions from 1. ImportQueueCommand hands a picked file to the music service's import
 * and shows progress in the bound progress bar. ClearQueueCommand empties the queue after the user
 * confirms.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Microsoft.AppCenter.Analytics;
using Velneria.Jukebox.Extensions;
using Velneria.Jukebox.Models;
using Xamarin.Forms;

namespace Velneria.Jukebox.ViewModels
{
    /// <summary>
    /// ViewModel for queue page
    /// </summary>
    public class QueueViewModel : ViewModelBase
    {
        private readonly Services.IMusicService _musicService;
        private readonly Services.IStorageService _storageService;

        /// <summary>
        /// Initializes a new instance of the <see cref="QueueViewModel"/> class.
        /// </summary>
        public QueueViewModel(
            Services.IMusicService musicService,
            Services.IStorageService storageService)
        {
            _musicService = musicService;
            _storageService = storageService;

            _musicService.PlaylistItemsAdded += OnPlaylistItemAdded;
            _musicService.PlaylistItemRemoved += OnPlaylistItemRemoved;

            QueueItems = new ObservableCollection<TrackViewModel>();

            ImportQueueCommand = new RelayCommand(() =>
            {
                Analytics.TrackEvent("QueueImport");

                // The storage service calls back with the chosen file. The import work runs in
                // that callback, not in the command itself.
                _storageService.ImportQueue(async (fileWrapper) =>
                {
                    IsProgressBarVisible = true;

                    try
                    {
                        // The progress callback feeds the bound bar as the import reports. The
                        // result's first, second and third values are shown as the counts of new,
                        // existing and failed entries.
                        var result = await _musicService.ImportPlaylistItems(Playlists.Queue, fileWrapper, (progressBarValue, progressBarText) =>
                        {
                            ProgressBarProgress = progressBarValue;
                            ProgressBarStatus = progressBarText;
                        });

                        await Application.Current.MainPage.DisplayAlert(Resources.TitleQueueImported, $"{Resources.LabelNew}: {result.Item1}{Environment.NewLine}{Resources.LabelExisting}: {result.Item2}{Environment.NewLine}{Resources.LabelFailed}: {result.Item3}{Environment.NewLine}",Resources.TextOk);
                    }
                    catch
                    {
                        // Any exception from the import or the summary alert ends here with a
                        // generic error alert.
                        await Application.Current.MainPage.DisplayAlert(Resources.TitleImportError, Resources.MessageQueueImportError, Resources.TextOk);
                    }

                    // Reached after either outcome, so the bar is hidden both on success and after
                    // a caught error.
                    IsProgressBarVisible = false;
                });
            });

            ClearQueueCommand = new RelayCommand(async () =>
            {
                if (await Application.Current.MainPage.DisplayAlert(Resources.TitleClearQueue, Resources.MessageClearQueue, Resources.TextYes, Resources.TextNo))
                {
                    // QueueItems is not changed here. This class updates it only in the event
                    // handlers and in UpdateTracks.
                    await _musicService.ClearPlaylistItems(Playlists.Queue);
                }
            });
        }

        public RelayCommand LoadDataCommand { get; set; }
        public RelayCommand ImportQueueCommand { get; set; }
        public RelayCommand ClearQueueCommand { get; set; }

        /// <summary>
        /// Holds all queue items
        /// </summary>
        public ObservableCollection<TrackViewModel> QueueItems { get; set; }

        private bool _isProgressBarVisible;
        public bool IsProgressBarVisible
        {
            get => _isProgressBarVisible;
            set
            {
                _isProgressBarVisible = value;
                RaisePropertyChanged(nameof(IsProgressBarVisible));
            }
        }

        private double _progressBarProgress;
        public double ProgressBarProgress
        {
            get => _progressBarProgress;
            set
            {
                _progressBarProgress = value;
                RaisePropertyChanged(nameof(ProgressBarProgress));
            }
        }

        private string _progressBarStatus;
        public string ProgressBarStatus
        {
            get => _progressBarStatus;
            set
            {
                _progressBarStatus = value;
                RaisePropertyChanged(nameof(ProgressBarStatus));
            }
        }

        public async Task Init()
        {
            await UpdateTracks();
        }

        private void OnPlaylistItemAdded(Services.MusicService sender, PlaylistItemsAddedEventArgs args)
        {
            // Only queue entries are appended, at the end. The renumbering below runs even when
            // none matched.
            foreach (var playlistItem in args.PlaylistItems.Where(x => x.PlaylistName == Models.Playlists.Queue))
            {
                QueueItems.Add(TrackViewModel.FromPlaylistItem(_musicService, playlistItem));
            }

            // Example: three shown items plus two added ones get positions 1 to 5.
            int position = 1;

            foreach (var trackViewModel in QueueItems)
            {
                trackViewModel.Position = position++;
            }
        }

        private void OnPlaylistItemRemoved(Services.MusicService sender, PlaylistItemRemovedEventArgs args)
        {
            // Clearing the whole queue empties the list. A single removal is matched by file path
            // through the collection extension.
            if (args.AllItemsRemoved)
            {
                if (args.PlaylistName == Models.Playlists.Queue)
                {
                    QueueItems.Clear();
                }
            }
            else
            {
                if (args.PlaylistItem.PlaylistName == Models.Playlists.Queue)
                {
                    QueueItems.Remove(x => x.FilePath == args.PlaylistItem.FilePath);
                }
            }

            // Example: removing the second of three items renumbers the remaining two as 1 and 2.
            int position = 1;

            foreach (var trackViewModel in QueueItems)
            {
                trackViewModel.Position = position++;
            }
        }

        /// <summary>
        /// Refreshes the data
        /// </summary>
        public async Task UpdateTracks()
        {
            // Fetched before Clear, so the old list stays shown during the await. Items come
            // ordered by insertion date.
            var result = await _musicService.GetPlaylistItems(Playlists.Queue, PlaylistOrder.DateInserted);

            QueueItems.Clear();

            // Positions start at 1 and follow the fetched order.
            int position = 1;

            foreach (var playlistItem in result)
            {
                var trackViewModel = TrackViewModel.FromPlaylistItem(_musicService, playlistItem);
                trackViewModel.Position = position;

                QueueItems.Add(trackViewModel);

                position++;
            }
        }
    }
}
