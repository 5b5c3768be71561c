/*
 * Fragment that lists associates fetched through LinkerAssociateList and lets the user confirm a
 * leave for one of them. init checks connectivity, loads the list or a single placeholder row, and
 * binds it to the RecyclerView through an adapter whose ItemClick opens a confirmation dialog.
 * Confirming runs leaveDo, which checks connectivity again and starts a LeaveService for the
 * tapped associate. That task later replaces this fragment with a new instance, whose init reloads
 * the list.
 */
using Android.App;
using Android.OS;
using Android.Views;
using System.Collections.Generic;
using Modelo.Associates;
using System;
using Bralalia.Ventanas.Utils;
using Core.Errors;
using Android.Widget;
using Bralalia.Comunicaciones;
using Bralalia.Linkers.Principal.Menu.Associate_List;

namespace Bralalia.Leave_Associates
{
    [Activity(Label = "@string/title_fragment_associates_list")]
    public class LeaveFragmentPrincipal : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Starts empty so init can test Count even when it is offline or the linker fails.
        /// </summary>
        private List<AssociateTable> Associates_List = new List<AssociateTable>();
        public LeaveAdaptadorRecycler adaptador;

        /// <summary>
        /// Set only after init returns, and the local of the same name in OnCreateView shadows it.
        /// </summary>
        View rootView;

        /// <summary>
        /// If inflating fails, the catch falls back to the base implementation.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
                                          Bundle savedInstanceState)
        {
            try
            {
                View rootView = inflater.Inflate(Resource.Layout.leave_list_principal, container, false);
                Activity.Title = GetString(Resource.String.title_fragment_associates_list);

                init(rootView);
                this.rootView = rootView;

                return rootView;
            }
            catch
            {
                return base.OnCreateView(inflater, container, savedInstanceState);
            }

        }

        /// <summary>
        /// item is the adapter position sent by ItemClick. Tapping the placeholder row passes its
        /// Id_User of 0 to the service.
        /// </summary>
        private void leaveDo(int item)
        {
            try
            {
                ComunicacionesClase.ComprobarComunicaciones();

                if (ComunicacionesClase.isConexion())
                {

                    AssociateTable associate = adaptador.GetItem(item);

                    LeaveService ss = new LeaveService(Activity, this, associate.Id_User);

                    try
                    {
                        // The thread-pool executor lets the task run alongside other AsyncTasks.
                        // If that call throws, the default Execute is used instead.
                        ss.ExecuteOnExecutor(AsyncTask.ThreadPoolExecutor);
                    }
                    catch
                    {
                        ss.Execute();
                    }
                }
                else
                {
                    // When offline, it shows message 755 and starts no task.
                    Toast.MakeText(Activity, clsErrorCode.getErrorMessage(755), ToastLength.Short).Show();
                }

            }
            catch
            {
                Toast.MakeText(Activity, clsErrorCode.getErrorMessage(751), ToastLength.Short).Show();
            }
        }


        /// <summary>
        /// Only shows message 759. The dialog handler ignores the return value.
        /// </summary>
        private bool cancelOp()
        {
            try
            {
                Toast.MakeText(Activity, clsErrorCode.getErrorMessage(759), ToastLength.Short).Show();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// e is the tapped position. The Yes handler captures it and passes it to leaveDo only
        /// after the user confirms, and dismissing the cancelable dialog does nothing.
        /// </summary>
        private void Adaptador_ItemClick(object sender, int e)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(Activity);
            builder.SetTitle(GetString(Resource.String.alert_associate_leave_title));
            builder.SetMessage(GetString(Resource.String.alert_associate_leave));
            builder.SetCancelable(true);
            builder.SetPositiveButton(GetString(Resource.String.alert_associate_leave_button_yes), (senderAlert, args) =>
            {
                leaveDo(e);
            });
            builder.SetNegativeButton(GetString(Resource.String.alert_ap_button_no), (senderAlert, args) =>
            {
                cancelOp();
            });
            AlertDialog dialog = builder.Create();
            dialog.Show();
        }

        public void init(View view)
        {
            try
            {

                // When offline the linker is not called and the list stays empty, so the
                // placeholder below is shown.
                ComunicacionesClase.ComprobarComunicaciones();

                if (ComunicacionesClase.isConexion())
                {

                    if (LinkerAssociateList.init())
                    {
                        Associates_List = LinkerAssociateList.Associates_List;
                    }

                }
                // Adds one row carrying Id_User 0 and the linker's error text, so the screen shows
                // a message instead of an empty list.
                if (Associates_List.Count == 0)
                {
                    AssociateTable aso = new AssociateTable();
                    aso.Id_User = 0;
                    aso.User = LinkerAssociateList.Error_Message;
                    Associates_List.Add(aso);
                }

                AndroidX.RecyclerView.Widget.RecyclerView recyclerView = (AndroidX.RecyclerView.Widget.RecyclerView)view.FindViewById(Resource.Id.recyclerViewLeave);
                recyclerView.HasFixedSize = true;

                adaptador = new LeaveAdaptadorRecycler(Associates_List);
                adaptador.ItemClick += Adaptador_ItemClick;
                recyclerView.SetAdapter(adaptador);
                recyclerView.SetLayoutManager(new AndroidX.RecyclerView.Widget.LinearLayoutManager(Activity, AndroidX.RecyclerView.Widget.LinearLayoutManager.Vertical, false));
                recyclerView.SetItemAnimator(new AndroidX.RecyclerView.Widget.DefaultItemAnimator());
            }
            catch
            {
                // A blank placeholder is added only if the list is still empty, but the adapter
                // may not have been bound when the failure happened.
                if (Associates_List.Count == 0)
                {
                    AssociateTable aso = new AssociateTable();
                    aso.Id_User = 0;
                    aso.User = " ";
                    Associates_List.Add(aso);
                }
            }

        }
    }
}
