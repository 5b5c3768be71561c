/*
 * Feeds an expandable list in which each group is a room and each child is a TestChildRoom entry
 * of that room. Group rows show the room name. Child rows show the entry name and an image that
 * the owning ServicesFragmentAperturaRoom picks from the entry's state and from whether the
 * matching window offers service "S8". The parent and child lists are parallel index for index and
 * are swapped together by UpdateAdapter; SetInflater must be called before any row is requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Bralalia.Services.Room.Apertura;
using Modelo.Habitaciones;
using Modelo.Schema;
using Modelo.Servicios;
using Modelo.Ventanas;

namespace Bralalia.Services.Room.Test.Utils
{
    public class TestExpandableAdapterRoom : BaseExpandableListAdapter
    {
        private Activity activity;
        private LayoutInflater inflater;
        private ServicesFragmentAperturaRoom Parent_Fragment;
        /// <summary>
        /// Shared between GetChildView calls; after the search it holds the last window loaded.
        /// </summary>
        private VentanaTable Window;
        /// <summary>
        /// childtems[g] holds the children of parentItems[g], so both lists need the same length
        /// and order.
        /// </summary>
        private List<List<TestChildRoom>> childtems;
        private List<Modelo.Habitaciones.HabitacionTable> parentItems;
        private List<TestChildRoom> child;
        public TestExpandableAdapterRoom(ServicesFragmentAperturaRoom Fragment, List<Modelo.Habitaciones.HabitacionTable> parents, List<List<TestChildRoom>> childern)
        {
            this.Parent_Fragment = Fragment;
            this.parentItems = parents;
            this.childtems = childern;
        }
        public void SetInflater(LayoutInflater inflater, Activity activity)
        {
            this.inflater = inflater;
            this.activity = activity;
        }
        /// <summary>
        /// Android may pass back an old row in convertView, so the name and image are set again on
        /// every call.
        /// </summary>
        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = this.inflater.Inflate(Resource.Layout.CompactListChildRoom, null);
            }
            TextView txtName = convertView.FindViewById<TextView>(Resource.Id.textname);
            ImageView imgPack = convertView.FindViewById<ImageView>(Resource.Id.imgenable);
            try
            {
                child = childtems[groupPosition];
                txtName.Text = child[childPosition].Nombre;
                // Loads each schema's window and stops at the first whose Name equals the child
                // name; if none matches, Window is the last window loaded, or the value from an
                // earlier call when the room has no schemas.
                foreach (SchemaTable schema in SchemaDatabase.GetDatabase().GetAllByHabitacion(parentItems[groupPosition].Id_Room, Core.Environment.clsEnvironment.Home, Core.Environment.clsEnvironment.Id).ToList())
                {
                    Window = VentanaDatabase.GetDatabase().Get(schema.Id_Window);
                    if (Window.Name == child[childPosition].Nombre)
                    {
                        break;
                    }
                }
                // The image depends on both the child's state and whether the found window offers
                // "S8".
                imgPack.SetImageDrawable(Parent_Fragment.selectImg(child[childPosition].Estado, IsS8Service(Window)));
            }
            catch
            {
                // Any failure in the lookup, such as a bad index or a null window, shows the error
                // text and the inactive image.
                txtName.Text = Parent_Fragment.GetString(Resource.String.errorLoadHab);
                imgPack.SetImageDrawable(activity.ApplicationContext.GetDrawable(Resource.Drawable.service_enable_inactivo));
            }
            return convertView;
        }
        /// <summary>
        /// Returns true as soon as one service listed for the window has Id_Service "S8", false
        /// otherwise; a null window throws, which GetChildView catches.
        /// </summary>
        public bool IsS8Service(VentanaTable ventana)
        {
            bool dev = false;
            List<ServicioTable> services = new clsService(ventana).Services.getServices(ventana.Id_Window);

            foreach(ServicioTable service in services)
            {
                if(service.Id_Service == "S8")
                {
                    dev = true;
                    break;
                }
            }

            return dev;
        }
        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            TextView textView = null;

            if (convertView == null)
            {
                convertView = this.inflater.Inflate(Resource.Layout.CompactListParentRoom, null);
            }

            textView = convertView.FindViewById<TextView>(Resource.Id.textvalue);
            try
            {
                textView.Text = parentItems[groupPosition].Name;

            }
            catch (Exception)
            {
                textView.Text = Parent_Fragment.GetString(Resource.String.errorLoadHab);
            }
            return convertView;
        }
        /// <summary>
        /// Item objects and ids are not supplied: GetChild and GetGroup return null, every id is 0
        /// and HasStableIds is false.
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
            // Uses the group index into the child lists, so a group with no matching child list
            // throws here.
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

        public override bool HasStableIds
        {
            get
            {
                return false;
            }
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }
        /// <summary>
        /// Both lists are replaced by reference; invalidating and then notifying a change makes the
        /// list drop its rows and redraw from the new data.
        /// </summary>
        public void UpdateAdapter(List<Modelo.Habitaciones.HabitacionTable> parentItem, List<List<TestChildRoom>> childItem)
        {
            this.parentItems = parentItem;
            this.childtems = childItem;
            NotifyDataSetInvalidated();
            NotifyDataSetChanged();

        }
    }
}
