/*
 * Backs the study video list. It puts every video and course item into one list tagged with a
 * group ID, where group 0 holds the user's own videos and each course gets the next ID in order.
 * SetGroup then copies the chosen group's items into the observable Content list. The constructor
 * selects group 0, switches the app to study mode and subscribes to profile syncs, and Dispose
 * unsubscribes and disposes every item.
 */
using Milavo.OfflineApp.Common;
using Milavo.OfflineApp.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Milavo.OfflineApp.ViewModels
{
    public class VideoListViewModel : ViewModelBase
    {
        /// <summary>
        /// Keeps every item of every group; Content only shows a filtered copy.
        /// </summary>
        private List<CourseItemViewModel> all = new();

        public List<GroupViewModel> Groups { get; set; } = new();

        public ObservableCollection<CourseItemViewModel> Content { get; private set; } = new();

        public VideoListViewModel()
        {
            int groupID = 0;

            // Group 0 is added and marked selected before any course, so it is always first and is
            // the default.
            Groups.Add(new(this, groupID, "השיעורים שלי")
            {
                IsSelected = true
            });

            if (State.CurrUser.Videos != null && State.CurrUser.Videos.Any())
            {
                foreach (var item in State.CurrUser.Videos)
                {
                    // Loose videos go to group 0 with an empty course name.
                    all.Add(new(0, item, ""));
                }
            }

            if (State.CurrUser.Courses != null)
            {
                foreach (var course in State.CurrUser.Courses)
                {
                    // A user with 2 courses gets groups 1 and 2 after group 0, in course order.
                    groupID++;
                    Groups.Add(new(this, groupID, course.Name));

                    foreach (var item in course.Items)
                    {
                        all.Add(new(groupID, item, course.Name));
                    }
                }
            }

            // CurrGroup is still null here, so the same-group check in SetGroup does not stop this
            // first call.
            SetGroup(0);

            // Study mode and its event are set on every construction, without checking the current
            // mode.
            State.DisplayMode = DisplayModes.Study;
            Events.OnDisplayModeChange();

            Events.SyncedProfile += OnSyncedProfile;
            OnSyncedProfile(null, null);
        }

        public GroupViewModel CurrGroup { get; set; }

        private int hashVideos;
        private int hashCourses;

        private void OnSyncedProfile(object sender, EventArgs e)
        {
            if ((State.CurrUser.Videos?.GetHashCode() ?? 0) != hashVideos
                || (State.CurrUser.Courses?.GetHashCode() ?? 0) != hashCourses)
            {
                hashVideos = State.CurrUser.Videos?.GetHashCode() ?? 0;
                hashCourses = State.CurrUser.Courses?.GetHashCode() ?? 0;
            }
        }

        public void SetGroup(int groupID)
        {
            // Picking the group already shown does nothing, so Content is not rebuilt.
            if (CurrGroup != null && CurrGroup.ID == groupID)
            {
                return;
            }

            var group = Groups.FirstOrDefault(x => x.ID == groupID);
            // An unknown ID leaves the current group and Content unchanged.
            if (group == null) return;

            CurrGroup = group;

            Content.Clear();

            foreach (var item in all.Where(x => x.GroupID == groupID))
            {
                Content.Add(item);
            }

            // Only the other groups are told to deselect; the chosen group's own selected state is
            // left as it is.
            foreach (var item in Groups.Where(x => x.ID != groupID))
            {
                item.SetSelection(false);
            }

            OnPropertyChanged(nameof(CurrGroup));
            OnPropertyChanged(nameof(Content));
        }

        public override void Dispose()
        {
            Events.SyncedProfile -= OnSyncedProfile;

            // Items are disposed here because this view model built them.
            foreach (var item in all)
            {
                item.Dispose();
            }

            base.Dispose();
        }
    }
}
