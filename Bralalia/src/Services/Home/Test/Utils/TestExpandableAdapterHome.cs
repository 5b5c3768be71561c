/*
 * Feeds an expandable list that groups windows by room. Each group is a HabitacionTable shown by
 * its name, and each child is a TestChildHome whose name and state are drawn as a label and an
 * image button. GetChildView looks up the window with the child's name among the current home's
 * schemas. It then asks the owning ServicesFragmentAperturaHome for the image that fits the
 * child's state and whether the window has an S8 service. SetInflater must be called before the
 * list requests any view, and UpdateAdapter replaces both lists and tells the list to redraw.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.OS;
using AndroidX.AppCompat.Widget;
using Modelo.Servicios;
using Bralalia.Services.AperturaHomeService.Apertura;
using Modelo.Ventanas;
using Modelo.Habitaciones;
using Modelo.Schema;

namespace Bralalia.Services.Home.Test.Utils
{
    /// <summary>
    /// Wraps a drawable resource id; selectImg returns one of these to GetChildView.
    /// </summary>
    public class IdDrawableResource
    {
        public int IdDrawable { get; set; }
        public IdDrawableResource(int Id)
        {
            IdDrawable = Id;
        }
    }
    public class TestChildHome
    {
        public String Nombre { get; set; }
        public int Estado { get; set; }
        public TestChildHome() { }
    }

    public class TestExpandableAdapterHome : BaseExpandableListAdapter
    {
        private Activity activity;
        private LayoutInflater inflater;
        ServicesFragmentAperturaHome Parent_Fragment;
        /// <summary>
        /// childtems[i] holds the children of parentItems[i], so both lists must have the same
        /// length for GetChildrenCount and GetChildView to index them.
        /// </summary>
        private List<List<TestChildHome>> childtems;

        private List<HabitacionTable> parentItems;
        /// <summary>
        /// Window is a field, so it keeps the last window found across calls to GetChildView.
        /// </summary>
        VentanaTable Window;

        List<TestChildHome> child;

        public TestExpandableAdapterHome(ServicesFragmentAperturaHome Fragment, List<HabitacionTable> parents, List<List<TestChildHome>> childern)
        {
            Parent_Fragment = Fragment;
            parentItems = parents;
            childtems = childern;
        }

        public void SetInflater(LayoutInflater inflater, Activity activity)
        {
            this.inflater = inflater;
            this.activity = activity;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = inflater.Inflate(Resource.Layout.servicios_item_grupo_apertura_home, null);
            }

            TextView item = convertView.FindViewById<TextView>(Resource.Id.tvUpdate);
            AppCompatImageButton imgButton = convertView.FindViewById<AppCompatImageButton>(Resource.Id.btnImagenVentana);

            try
            {
                child = childtems[groupPosition];
                item.Text = child[childPosition].Nombre;

                // The scan stops at the first window whose Name equals the child's Nombre. If none
                // matches, Window is left at the last window scanned, or at its value from an
                // earlier call when the home has no schemas.
                foreach (SchemaTable schema in SchemaDatabase.GetDatabase().GetAllByHome(Core.Environment.clsEnvironment.Home).ToList())
                {
                    Window = VentanaDatabase.GetDatabase().Get(schema.Id_Window);
                    if (Window.Name == child[childPosition].Nombre)
                    {
                        //Es la ventana que ha sido obtenida por el servicio
                        //Obtenemos el servicio y el estado para hacer la carga.
                        break;
                    }
                }
                imgButton.SetImageResource(Parent_Fragment.selectImg(child[childPosition].Estado, IsS8Service(Window)).IdDrawable);
            }
            catch
            {
                // Any exception in the lookup, such as an index out of range or a null Window,
                // shows the ninguna text and the failed image instead.
                item.Text = Parent_Fragment.GetString(Resource.String.ninguna);
                imgButton.SetImageResource(Resource.Drawable.failed);
            }
            return convertView;
        }

        /// <summary>
        /// Returns true as soon as one of the window's services has Id_Service S8, and false when
        /// none has.
        /// </summary>
        public bool IsS8Service(VentanaTable ventana)
        {
            bool response = false;
            clsService clsService = new clsService(ventana);
            foreach (ServicioTable service in clsService.Services.getServices(ventana.Id_Window))
            {
                if (service.Id_Service == "S8")
                {
                    response = true;
                    break;
                }
            }
            return response;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            TextView item = null;
            if (convertView == null)
            {
                convertView = inflater.Inflate(Resource.Layout.services_item_grupo_home, null);
            }
            item = convertView.FindViewById<TextView>(Resource.Id.list_item_text_view);

            try
            {
                item.Text = parentItems[groupPosition].Name;
            }
            catch
            {
                item.Text = Parent_Fragment.GetString(Resource.String.ninguna);
            }
            return convertView;
        }

        /// <summary>
        /// Item lookups return null and id lookups return 0, and HasStableIds is false; the rows
        /// are built straight from the lists in GetGroupView and GetChildView.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            return 0;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            return childtems[groupPosition].Count;
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override int GroupCount
        {
            get
            {
                return parentItems.Count;
            }
        }

        public override void OnGroupCollapsed(int groupPosition)
        {
            base.OnGroupCollapsed(groupPosition);
        }

        public override void OnGroupExpanded(int groupPosition)
        {
            base.OnGroupExpanded(groupPosition);
        }

        public override long GetGroupId(int groupPosition)
        {
            return 0;
        }

        public override bool HasStableIds => false;

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return false;
        }

        /// <summary>
        /// Swaps in the new lists, which must keep the one-to-one pairing of groups and child
        /// lists, and notifies the list so it rebuilds its rows.
        /// </summary>
        public void UpdateAdapter(List<HabitacionTable> parentItem, List<List<TestChildHome>> childItem)
        {
            parentItems = parentItem;
            childtems = childItem;
            NotifyDataSetInvalidated();
            NotifyDataSetChanged();
        }

    }
}
