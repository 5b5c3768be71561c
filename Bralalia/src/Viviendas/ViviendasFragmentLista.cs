/*
 * Loads homes through GetAllSinGenerica into a ListView. A tap on the home that matches
 * clsEnvironment.Home opens its services page, and taps on other homes only show a toast. A long
 * press opens ViviendasFragmentEditar with the home serialized as JSON. Both navigations replace
 * the FrameContenedor container without adding the transaction to the back stack. The screen is
 * locked to portrait when the fragment is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bralalia.Services.Home;
using Bralalia.Viviendas.Utils;
using Core.Environment;
using Modelo.Viviendas;
using Newtonsoft.Json;

using AndroidX.Fragment.App;
using Android.Views;
using Android.Widget;
using System.Linq;
using System;
using SQLite;
using Modelo.Associates;
using Modelo.Control_Configuration;
using Core.Services;
using Bralalia.Comunicaciones;
using Bralalia.Principal;
using Android.OS;
using Android.Content.PM;

namespace Bralalia.Viviendas
{
    public class ViviendasFragmentLista : Fragment
    {
        ListView viviendasListview;
        ArrayAdapter<ViviendaTable> adapter;
        View rootView;
        /// <summary>
        /// Stored by the constructor and not read anywhere else in this class.
        /// </summary>
        string codigo_vivienda;

        public ViviendasFragmentLista() {
            codigo_vivienda = null;
        }
        public ViviendasFragmentLista(string codigo_vivienda)
        {
            this.codigo_vivienda = codigo_vivienda;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Create your fragment here
            // Bloqueamos la orientación
            Activity.RequestedOrientation = ScreenOrientation.Portrait;
            Activity.Title = GetString(Resource.String.act01005);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                // Use this to return your custom view for this Fragment:
                rootView = inflater.Inflate(Resource.Layout.act_00007Lista, container, false);

                Activity.Title = GetString(Resource.String.act01005);

                init(rootView);
                return rootView;
            }
            catch
            {
                // The toast reuses the screen title string as its text.
                Toast.MakeText(Activity, GetString(Resource.String.act01005), ToastLength.Long).Show();
                // On any failure the fragment is left without a view.
                return null;
            }
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                Dispose();
            }
            catch
            {
            }
        }

        private void ViviendasListview_ItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            ViviendaTable vivienda = adapter.GetItem(e.Position);
            // The adapter is given to the editor's constructor, and the home travels in the
            // "vivienda" argument that the editor's init deserializes.
            ViviendasFragmentEditar fragmen = new ViviendasFragmentEditar(adapter);
            FragmentTransaction fta = FragmentManager.BeginTransaction();
            Bundle bundle = new Bundle();
            bundle.PutString("vivienda", JsonConvert.SerializeObject(vivienda));
            fragmen.Arguments = bundle;
            fragmen.SetTargetFragment(this, this.Id);
            fta.Replace(Resource.Id.FrameContenedor, fragmen);
            fta.Commit();
        }

        private void ViviendasListview_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            ViviendaTable vivienda = adapter.GetItem(e.Position);
            // Only the home currently selected in clsEnvironment opens; any other home shows
            // message act15005.
            if (vivienda.Id_Home == clsEnvironment.Home)
            {
                ServicesFragmentPrincipalHome frag = new ServicesFragmentPrincipalHome();
                Bundle bundle = new Bundle();
                bundle.PutString("home", JsonConvert.SerializeObject(vivienda));
                frag.Arguments = bundle;

                // Uses the activity's SupportFragmentManager, while the long press uses this
                // fragment's FragmentManager property.
                FragmentTransaction fta = Activity.SupportFragmentManager.BeginTransaction();
                fta.Replace(Resource.Id.FrameContenedor, frag);
                fta.Commit();
            }
            else
            {
                Toast.MakeText(Activity, GetString(Resource.String.act15005), ToastLength.Long).Show();
                return;
            }
        }

        private void init(View view)
        {
            viviendasListview = view.FindViewById<ListView>(Resource.Id.viviendaslistView);
            viviendasListview.ItemLongClick += ViviendasListview_ItemLongClick;
            viviendasListview.ItemClick += ViviendasListview_ItemClick;

            // The adapter starts with an empty list and is filled from the query below.
            adapter = new ViviendasListAdapter(Activity, new List<ViviendaTable>());
            //Obtenemos todas las viviendas donde esta el usuario
            TableQuery<ViviendaTable> list = ViviendaDatabase.GetDatabase().GetAllSinGenerica();

            adapter.AddAll(list.ToList());
            adapter.SetNotifyOnChange(true); //Gestiona los cambios en la lista
            viviendasListview.Adapter = adapter;
        }
        /// <summary>
	    /// Libera recursos.
	    /// </summary>
	    public void Dispose()
        {
            try
            {
                GC.Collect();
            }
            catch
            {
            }
        }
    }
}
