using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Bralalia.Linkers.Home;
using Bralalia.Services.Home.Test.Utils;
using Core.Environment;
using Modelo.Habitaciones;
using Modelo.Viviendas;

namespace Bralalia.Services.AperturaHomeService.Apertura
{
    /// <summary>
    /// Opening service of a home: an expandable list with one group per room and its windows as
    /// open, closed or unknown, read from the local tables.
    /// </summary>
    public class ServicesFragmentAperturaHome : AndroidX.Fragment.App.Fragment
    {
        public ViviendaTable home = null;

        private ExpandableListView expandableList;
        private TestExpandableAdapterHome adapter;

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
                base.Dispose(true);
                GC.Collect();
                GC.SuppressFinalize(this);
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
