/*
 * Lists the rooms of one home in a vertical RecyclerView and routes taps on them to other screens.
 * init loads the rooms for Id_Home and clsEnvironment.Id from HabitacionDatabase, builds the
 * adapter and wires its events. A tap opens the room's services screen in the activity's
 * container, and a long press opens the edit screen in the parent fragment's container; both pass
 * the room as JSON under the "habitacion" argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.Core.View;
using Android.OS;
using Android.Webkit;
using Android.Views;
using Android.Widget;
using Android.Net;
using Android.Util;
using Android.Content;
using AndroidX.AppCompat.Widget;
using Bralalia.Habitaciones;

using Newtonsoft.Json;

using Modelo.Habitaciones;
using Bralalia.Comunicaciones;
using Bralalia.Habitaciones.Utils;
using Core.Environment;

using Core.Errors;
using Android.Graphics.Drawables;
using AlertDialog = Android.App.AlertDialog;
using Activity = Android.App.Activity;
using Android.Text;

using Bralalia.Services.Room;

using AndroidX.AppCompat.App;


namespace Bralalia.Habitaciones
{
    public class HabitacionesFragmentRecycler : AndroidX.Fragment.App.Fragment
    {
        View rootView;
        RecyclerView recView;

        private List<HabitacionTable> lista_habitaciones;
        private HabitacionesAdaptadorRecycler adaptador;
        private int Id_Home = 0;
        public DrawerActivityPrincipal MainActivity;
        /// <summary>
        /// With this constructor Id_Home stays 0, so init queries the rooms of home 0.
        /// </summary>
        public HabitacionesFragmentRecycler()
        {
        }

        public HabitacionesFragmentRecycler(int Id_Home)
        {
            this.Id_Home = Id_Home;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            Activity.Title = GetString(Resource.String.title_evaluate_room);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                rootView = inflater.Inflate(Resource.Layout.layout_fragment_recycler_principal, container, false);
                // init reads the rootView field rather than its parameter, so the field must be
                // assigned on the line above first.
                init(rootView);
                return rootView;
            }
            catch
            {
                // Returns whatever view was inflated, or null if inflating failed.
                return rootView;
            }
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                this.Dispose();
            }
            catch
            {

            }
        }

        void Adaptador_ItemClick(object sender, int e)
        {

            // The room-list menu group is removed only while its device item is present, so an
            // already-cleared toolbar is left alone.
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.bottom_menu_device) != null)
            {
                MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.grupo_room);
            }

            HabitacionTable h = adaptador.GetItem(e);

            ServicesFragmentPrincipalRoom fragment= new ServicesFragmentPrincipalRoom();
            Bundle args = new Bundle();
            args.PutString("habitacion", JsonConvert.SerializeObject(h));
            fragment.Arguments = args;
            
            var ft = Activity.SupportFragmentManager.BeginTransaction();
            // Pops the "Rooms" entry together with everything above it before a new entry is
            // pushed under the same name, so repeated taps do not pile up screens.
            Activity.SupportFragmentManager.PopBackStack("Rooms", System.Convert.ToInt32(Android.App.PopBackStackFlags.Inclusive));
            // In the drawer's container, as the window list opens a window's services: Back
            // builds the rooms screen again, with its toolbar items.
            ft.Replace(Resource.Id.FragmentContainer, fragment);
            ft.AddToBackStack("Rooms");
            ft.Commit();
        }

        void Adaptador_ItemLongClick(object sender, int e)
        {
            HabitacionTable h = adaptador.GetItem(e);

            // Passing the adapter lets the edit screen's update and delete tasks refresh this list
            // through UpdateList, reloading rooms for this Id_Home.
            HabitacionesFragmentEditar fragment = new HabitacionesFragmentEditar(adaptador, Id_Home);
            // Uses the parent fragment's manager and its fragment_container, so this screen must
            // be hosted inside a parent fragment or ParentFragment is null here.
            var ft = this.ParentFragment.FragmentManager.BeginTransaction();
            Bundle args = new Bundle();
            args.PutString("habitacion", JsonConvert.SerializeObject(h));
            fragment.Arguments = args;
            ft.Replace(Resource.Id.fragment_container, fragment);
            ft.AddToBackStack("Rooms");
            ft.Commit();
        }

        private void init(View view)
        {

            // The host activity must be a DrawerActivityPrincipal; a failed cast throws, which
            // OnCreateView catches.
            MainActivity = (DrawerActivityPrincipal)Activity;

            // estado_vacio stays true when rooms were found and turns false only for the
            // placeholder case below.
            bool estado_vacio = true;

            lista_habitaciones = HabitacionDatabase.GetDatabase().GetAllByVivienda(Id_Home, clsEnvironment.Id).ToList();
            if (lista_habitaciones.Count == 0)
            {
                estado_vacio = false;
                // An empty home gets one placeholder row whose name is the message for code 786
                // and whose Id_Room is 0.
                HabitacionTable habitacion = new HabitacionTable();
                habitacion.Name = clsErrorCode.getErrorMessage(786);
                habitacion.Id_Room = 0;
                lista_habitaciones.Add(habitacion);
            }


            recView = rootView.FindViewById<RecyclerView>(Resource.Id.recView);
            adaptador = new HabitacionesAdaptadorRecycler(lista_habitaciones, Activity);
            // Handlers are wired only for real rooms, so the placeholder row opens neither the
            // services nor the edit screen.
            if (estado_vacio == true)
            {
                adaptador.ItemClick += Adaptador_ItemClick;
                adaptador.ItemLongClick += Adaptador_ItemLongClick;
            }
            recView.SetAdapter(adaptador);
            recView.SetLayoutManager(new LinearLayoutManager(Activity, LinearLayoutManager.Vertical, false));
            recView.SetItemAnimator(new DefaultItemAnimator());
        }

        public void Dispose()
        {
            try
            {
                // Only asks the runtime for a collection; no fields are released.
                GC.Collect();
            }
            catch
            {

            }
        }
    }
}
