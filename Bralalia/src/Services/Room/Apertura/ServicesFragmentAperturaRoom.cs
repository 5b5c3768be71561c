/*
 * Shows a room's windows as open, closed or unknown in an expandable list, and keeps that list
 * current with a background polling loop. OnCreateView restores the room from Arguments when
 * needed, inflates the layout and calls init. init makes the room the only group, loads the first
 * window list from LinkerAperturaRoom.init as both the displayed children and the baseline copy,
 * binds the list and starts runUpdate on a task. The loop fetches fresh window states and asks
 * isChanged whether they differ from the baseline; only then does it post getStateOpening to the
 * UI thread. OnResume and OnPause switch polling on and off through Semaphore, and OnDestroy sets
 * Stop and releases the views.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Room;
using Bralalia.Services.Room.Test.Utils;
using Modelo.Habitaciones;
using Newtonsoft.Json;

namespace Bralalia.Services.Room.Apertura
{
    public class ServicesFragmentAperturaRoom : AndroidX.Fragment.App.Fragment
    {
        public ImageButton Window;

        private ExpandableListView expandableList;

        /// <summary>
        /// Room whose windows are shown. It is set by the constructor or, after the system
        /// recreates the fragment through the parameterless constructor, read back from Arguments
        /// in OnCreateView.
        /// </summary>
        public HabitacionTable habitacion = null;

        /// <summary>
        /// Baseline of window states that isChanged compares against and updates in place. init
        /// adds this same list object to childItems, so those in-place updates also change the
        /// children first handed to the adapter.
        /// </summary>
        List<TestChildRoom> bckList_Windows;
        /// <summary>
        /// Group list for the adapter; getStateOpeningClear leaves exactly one entry, the current
        /// room.
        /// </summary>
        public List<HabitacionTable> parentItems = new List<HabitacionTable>();
        /// <summary>
        /// One inner list of windows per group, in the same order as parentItems.
        /// </summary>
        public List<List<TestChildRoom>> childItems = new List<List<TestChildRoom>>();

        private TestExpandableAdapterRoom adapter;

        //Declaracions

        public View view = null;
        public Activity activity;
        /// <summary>
        /// Last drawable picked by selectImg, kept so Dispose can release it.
        /// </summary>
        private Drawable ui;

        /// <summary>
        /// True while a runUpdate loop is running; init checks it so that a second loop is not
        /// started.
        /// </summary>
        bool Is_Update;
        bool Init;
        /// <summary>
        /// Set only by OnDestroy; it ends the outer polling loop.
        /// </summary>
        bool Stop;
        /// <summary>
        /// Polling gate, true while the fragment is resumed. While it is false, runUpdate stays in
        /// its outer loop and only rechecks Stop and this flag every sleep_after milliseconds.
        /// </summary>
        public bool Semaphore = true;

        public ServicesFragmentAperturaRoom()
        {
            this.habitacion = null;
        }

        public ServicesFragmentAperturaRoom(HabitacionTable habitacion)
        {
            this.habitacion = habitacion;
            // Also kept in Arguments, so a fragment that the system recreates finds its room again.
            Arguments = new Bundle();
            Arguments.PutString("habitacion", JsonConvert.SerializeObject(habitacion));
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                // The ??= only deserializes when the field is still null. If there are no
                // Arguments either, the exception falls to the catch below.
                habitacion ??= JsonConvert.DeserializeObject<HabitacionTable>(Arguments.GetString("habitacion"));
                view = inflater.Inflate(Resource.Layout.apertura_room, container, false);
                this.init(view);
                this.HasOptionsMenu = true;
                return view;
            }
            catch
            {
                // On failure the fragment is left without a view.
                return null;
            }
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                // Both flags are needed: clearing Semaphore leaves the inner loop and setting Stop
                // then ends the outer one, each after the current sleep finishes.
                Stop = true;
                Semaphore = false;
                Dispose();
            }
            catch
            {
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // Polling resumes at the loop's next check of Semaphore.
            Semaphore = true;
        }

        public override void OnPause()
        {
            base.OnPause();
            // Pauses polling; a poll already in progress and its sleep still finish first.
            Semaphore = false;
        }

        /// <summary>
        /// Runs on a task thread until Stop is set. Returns true when the loop ends normally and
        /// false if an exception escapes the outer try. Is_Update is cleared in both cases, so init
        /// may start a new loop later.
        /// </summary>
        bool runUpdate()
        {
            try
            {
                int sleep = 3000;
                int sleep_after = 3000;

                // Push rooms are polled every 300 ms and rechecked every 500 ms while paused;
                // other rooms use 3000 ms for both.
                if (habitacion.SensorPush)
                {
                    sleep = 300;
                    sleep_after = 500;
                }
                else
                {
                    sleep = 3000;
                    sleep_after = 3000;
                }

                Is_Update = true;
                // Initial 2 s delay before the first poll.
                Thread.Sleep(2000);
                while (!Stop)
                {
                    while (Semaphore)
                    {
                        // An error in one poll is swallowed here, so the loop keeps running and
                        // still sleeps.
                        try
                        {
                        // Polls only while the fragment is visible to the user; otherwise the
                        // round is skipped, but the sleep below still runs.
                        if (this.UserVisibleHint)
                        {
                            if (!habitacion.SensorPush)
                            {
                                // Non-push rooms need a working connection; without one, this
                                // round does nothing.
                                ComunicacionesClase.ComprobarComunicaciones();
                                if (ComunicacionesClase.isConexion())
                                {
                                    List<HabitacionTable> Parents = new List<HabitacionTable>();
                                    List<List<TestChildRoom>> Window_List = new List<List<TestChildRoom>>();

                                    List<TestChildRoom> Windows = LinkerAperturaRoom.setChildData(habitacion);

                                    Parents.Add(this.habitacion);

                                    // isChanged also updates the baseline, so the same change is
                                    // reported only once.
                                    if (isChanged(Windows))
                                    {
                                        if (Windows.Count > 0)
                                        {
                                            Window_List.Add(Windows);
                                        }

                                        // Parents always holds one room, so this effectively tests
                                        // that Windows was not empty.
                                        if (Parents.Count > 0 && Window_List.Count > 0)
                                        {
                                            // getStateOpening touches views, so it is posted to
                                            // the UI thread.
                                            this.activity.RunOnUiThread(() =>
                                            {
                                                this.getStateOpening(Parents, Window_List);

                                                Parents = null;
                                                Window_List = null;
                                            });
                                        }
                                    }

                                }
                            }
                            else
                            {
                                List<HabitacionTable> Parents = new List<HabitacionTable>();
                                List<List<TestChildRoom>> Window_List = new List<List<TestChildRoom>>();

                                // Push rooms are read with the same call used for the first load,
                                // and without a connection check.
                                List<TestChildRoom> Windows = LinkerAperturaRoom.init(habitacion);

                                Parents.Add(this.habitacion);

                                if (isChanged(Windows))
                                {
                                    if (Windows.Count > 0)
                                    {
                                        Window_List.Add(Windows);
                                    }

                                    if (Parents.Count > 0 && Window_List.Count > 0)
                                    {
                                        this.activity.RunOnUiThread(() =>
                                        {
                                            this.getStateOpening(Parents, Window_List);

                                            Parents = null;
                                            Window_List = null;
                                        });
                                    }
                                }
                            }
                        }
                        }
                        catch
                        {
                        }

                        Thread.Sleep(sleep);
                    }
                    Thread.Sleep(sleep_after);
                }

                Is_Update = false;
                return true;
            }
            catch
            {
                Is_Update = false;
                return false;
            }
        }

        /// <summary>
        /// Replaces all children with one group holding windows_list. An empty list leaves
        /// childItems unchanged and returns false; a null list throws and also returns false.
        /// </summary>
        public bool addChild(List<TestChildRoom> windows_list)
        {
            try
            {
                if (windows_list.Count > 0)
                {
                    childItems.Clear();
                    childItems.Add(windows_list);
                    return true;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Compares by position against the copy taken in init and updates only the first
        /// difference it finds, so changes to several windows are reported over several polls.
        /// A window beyond the copy's length is appended to the copy and reported as a change.
        /// </summary>
        bool isChanged(List<TestChildRoom> Windows)
        {
            try
            {
                // Example: baseline states [0, 1] and polled states [1, 0]. The first call sees
                // index 0 differ, sets it to 1 and returns true. The next poll with the same data
                // passes index 0, finds index 1 different, sets it to 0 and returns true, and a
                // third call returns false. Baseline entries beyond the polled list's length are
                // never compared, and a null baseline makes the catch return false.
                int index = 0;
                foreach (TestChildRoom window in Windows)
                {
                    if (index >= bckList_Windows.Count)
                    {
                        bckList_Windows.Add(window);
                        return true;
                    }

                    if (bckList_Windows[index].Estado != window.Estado)
                    {
                        bckList_Windows[index].Estado = window.Estado;
                        return true;
                    }
                    index++;
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Adds the room as a group; callers clear parentItems first, so it ends up as the only
        /// group.
        /// </summary>
        public void SetGroupParents()
        {
            this.parentItems.Add(habitacion);
        }

        /// <summary>
        /// Order matters: clearing first leaves one group and no children, so the single baseline
        /// list added next lines up with that group before the first bind. Any exception, for
        /// example from the linker call, returns false before a polling task is started.
        /// </summary>
        bool init(View view)
        {
            try
            {
                this.view = view;

                this.activity = this.Activity;

                this.getStateOpeningClear();
                this.bckList_Windows = LinkerAperturaRoom.init(this.habitacion);

                this.childItems.Add(this.bckList_Windows);

                this.getStateOpening(this.parentItems, this.childItems);

                // Is_Update is only set once runUpdate is running, so this prevents a second loop
                // when init runs again on the same instance.
                if (!this.Is_Update)
                {
                    Task task = new Task(delegate
                    {
                        this.runUpdate();
                    });

                    task.Start();
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Maps a window state to its drawable: 0 is closed, 1 open and 777 unknown, with
        /// servicef8State choosing between the window2 and window1 image sets. Any other state
        /// leaves ui unchanged, so the previous drawable is returned, or null if none has been
        /// picked yet. If loading fails, the unknown image is loaded through activity instead.
        /// </summary>
        public Drawable selectImg(int State, bool servicef8State)
        {

            try
            {
                switch (State)
                {
                    case 0:
                        if (servicef8State)
                        {
                            ui = this.Context.GetDrawable(Resource.Drawable.window2_cerrada);
                        }
                        else
                        {
                            ui = this.Context.GetDrawable(Resource.Drawable.window1_close);
                        }

                        break;
                    case 1:
                        if (servicef8State)
                        {
                            ui = this.Context.GetDrawable(Resource.Drawable.window2_abierta);
                        }
                        else
                        {
                            ui = this.Context.GetDrawable(Resource.Drawable.window1_open);
                        }

                        break;

                    case 777:

                        ui = this.Context.GetDrawable(Resource.Drawable.window_desconocida);

                        break;
                }

                return ui;
            }
            catch
            {
                ui = this.activity.GetDrawable(Resource.Drawable.window_desconocida);
                return ui;
            }

        }

        public bool getStateOpeningClear()
        {
            try
            {
                this.parentItems.Clear();
                this.childItems.Clear();

                this.SetGroupParents();

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Looks up the list view on every call, creates the adapter once with empty lists and an
        /// inflater, binds it and loads the given groups and children. It then expands every group,
        /// so the windows show without a tap. Any exception ends the update silently.
        /// </summary>
        public void getStateOpening(List<HabitacionTable> parentItems, List<List<TestChildRoom>> childItems)
        {
            try
            {
                expandableList = view.FindViewById<ExpandableListView>(Resource.Id.isFragment_apertura_list2);
                expandableList.DividerHeight = 2;
                expandableList.SetGroupIndicator(null);
                expandableList.Clickable = true;

                //Set Expandable Adapter
                if (adapter == null)
                {
                    adapter = new TestExpandableAdapterRoom(this, new List<HabitacionTable>(), new List<List<TestChildRoom>>());
                    adapter.SetInflater((LayoutInflater)activity.GetSystemService(Context.LayoutInflaterService), activity);
                }

                expandableList.SetAdapter(adapter);

                adapter.UpdateAdapter(parentItems, childItems);

                for (int i = 0; i < adapter.GroupCount; i++)
                {
                    if (!expandableList.IsGroupExpanded(i))
                    {
                        expandableList.ExpandGroup(i);
                    }
                }
            }
            catch
            {
            }
        }



        /// <summary>
        /// Realizo la limpieza de los elementos de la actividad una vez abandonado la misma.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Each block has its own catch, so if disposing one object throws, the rest of
                // that block is skipped but the references are still cleared below. GC.Collect
                // then forces a collection.
                try
                {
                    this.expandableList.Dispose();
                    this.adapter.Dispose();
                    this.view.Dispose();
                    this.ui.Dispose();
                }
                catch { }

                try
                {
                    this.expandableList = null;
                    this.adapter = null;

                    this.view = null;

                    this.ui = null;
                }
                catch { }

                System.GC.Collect();
            }
            catch
            {
            }
        }
    }
}
