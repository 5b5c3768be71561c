using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Home;
using Bralalia.Services.Home.Test.Utils;
using Core.Environment;
using Modelo.Habitaciones;
using Modelo.Viviendas;

namespace Bralalia.Services.AperturaHomeService.Apertura
{
    /// <summary>
    /// Opening service of a home: an expandable list with one group per room and its windows as
    /// open, closed or unknown, read from the local tables and then refreshed from the cloud.
    /// </summary>
    public class ServicesFragmentAperturaHome : AndroidX.Fragment.App.Fragment
    {
        public ViviendaTable home = null;

        private ExpandableListView expandableList;
        private TestExpandableAdapterHome adapter;
        bool Is_Update, Stop;

        public ServicesFragmentAperturaHome()
        {
            this.home = null;
        }

        public ServicesFragmentAperturaHome(ViviendaTable home)
        {
            this.home = home;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.apertura_home, container, false);
            init(view);
            return view;
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                Stop = true;
                GC.Collect();
            }
            catch
            {
            }
        }

        private void init(View view)
        {
            int Id_Home = home != null ? home.Id_Home : clsEnvironment.Home;

            List<HabitacionTable> parentItems = HabitacionDatabase.GetDatabase().GetAllByVivienda(Id_Home, clsEnvironment.Id).ToList();
            List<List<TestChildHome>> childItems = new List<List<TestChildHome>>();
            foreach (HabitacionTable room in parentItems)
            {
                childItems.Add(LinkerAperturaHome.init(room));
            }

            expandableList = view.FindViewById<ExpandableListView>(Resource.Id.isFragment_apertura_home_list);
            adapter = new TestExpandableAdapterHome(this, parentItems, childItems);
            adapter.SetInflater((LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService), Activity);
            expandableList.SetAdapter(adapter);

            for (int i = 0; i < adapter.GroupCount; i++)
            {
                expandableList.ExpandGroup(i);
            }

            if (!Is_Update)
            {
                Is_Update = true;
                Task.Run(() => runUpdate(parentItems));
            }
        }

        /// <summary>
        /// Every 3 s while the tab is shown, re-reads each room's windows as
        /// ServicesFragmentAperturaRoom does (from the cloud; a push room from its cache) and
        /// redraws the list.
        /// </summary>
        private void runUpdate(List<HabitacionTable> parentItems)
        {
            try
            {
                while (!Stop)
                {
                    Thread.Sleep(3000);
                    if (!UserVisibleHint) continue;
                    try
                    {
                        ComunicacionesClase.ComprobarComunicaciones();
                        if (!ComunicacionesClase.isConexion()) continue;
                        List<List<TestChildHome>> childItems = parentItems.Select(room => room.SensorPush ? LinkerAperturaHome.init(room) : LinkerAperturaHome.setChildData(room)).ToList();
                        Activity.RunOnUiThread(() => adapter.UpdateAdapter(parentItems, childItems));
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            Is_Update = false;
        }

        /// <summary>
        /// State 0 is closed, 1 is open; servicef8State picks the second icon set. Any other state
        /// is shown as unknown.
        /// </summary>
        public IdDrawableResource selectImg(int State, bool servicef8State)
        {
            switch (State)
            {
                case 0:
                    return new IdDrawableResource(servicef8State ? Resource.Drawable.window2_cerrada : Resource.Drawable.window1_close);
                case 1:
                    return new IdDrawableResource(servicef8State ? Resource.Drawable.window2_abierta : Resource.Drawable.window1_open);
                default:
                    return new IdDrawableResource(Resource.Drawable.window_desconocida);
            }
        }
    }
}
