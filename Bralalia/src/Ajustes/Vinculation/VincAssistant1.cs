/*
 * Runs the first step of a device-linking wizard. It shows a step badge and text, then lists
 * device families and their versions in an expandable list for the user to pick from. OnCreateView
 * inflates the layout, binds views in Init and installs the help item on the activity's bottom
 * toolbar. OnResume replays the entrance animations and rebuilds the list adapter. Picking a child
 * maps its group and child position to a device type, name and version, passes them to
 * clsVAssistant.setDevice and replaces the container with VincAssistant2. OnDestroy clears the
 * shared WizardSemaphore flag and removes the help group from the toolbar.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using Xamarin.Essentials;
using AndroidX.AppCompat.Widget;
using AndroidX.CoordinatorLayout.Widget;
using Bralalia.Principal.Utils;
using System.Collections.Generic;

namespace Bralalia.Ajustes.Vinculation
{
    public class VincAssistant1 : AndroidX.Fragment.App.Fragment, IToolBarListener
    {
        /// <summary>
        /// Only the second constructor sets this; the code below reads the fragment's Activity
        /// property instead.
        /// </summary>
        private Activity activity;
        /// <summary>
        /// Assigned only inside InitBottomToolBar, so ToggleBadgeHelpItem, the help click and
        /// OnDestroy depend on OnCreateView having reached that call.
        /// </summary>
        DrawerActivityPrincipal MainActivity;

        public AppCompatImageView ImgArrow;
        public AppCompatImageView ImgNumber;
        public RelativeLayout RlTextInfo;
        public TextView TViewStepInfo;

        View rootview;

        public VincAssistant1ListAdapter mAdapter;
        public ExpandableListView MyExpandableListview;

        public AnimationManager Am;

        /// <summary>
        /// Version and Device are written by MyDeviceType as a side effect and read right after it
        /// by DelegateHandler.
        /// </summary>
        public int Version;
        public string Device;

        public bool HelpActive;

        /// <summary>
        /// Android recreates fragments through a public parameterless constructor, so this one must
        /// stay.
        /// </summary>
        public VincAssistant1() { }
        public VincAssistant1(Activity activity) { this.activity = activity; }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                // attachToRoot is false because the fragment manager adds the returned view to the
                // container itself.
                rootview = inflater.Inflate(Resource.Layout.VincAssistant1, container, false);
                Activity.Title = GetString(Resource.String.Ajustes_Asistente);
                HasOptionsMenu = true;

                Init(rootview);

                // InitBottomToolBar must run before ToggleBadgeHelpItem, because it is what
                // assigns MainActivity.
                InitBottomToolBar(Resource.Menu.toolbar_bottom);
                ToggleBadgeHelpItem(HelpActive);

                return rootview;
            }
            catch 
            {
                // Any failure in inflation, Init or toolbar setup falls back to the base
                // implementation instead of propagating.
                return base.OnCreateView(inflater, container, savedInstanceState);
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // Both steps run on every resume, so the animations replay and a fresh adapter
            // replaces the previous one.
            InitAnimationWidget();
            SetDeviceList();
        }

        public override void OnPause()
        {
            base.OnPause();
        }

        public override void OnDestroy()
        {
            try
            {
                base.OnDestroy();
                if (Core.Environment.clsEnvironment.WizardSemaphore) { Core.Environment.clsEnvironment.WizardSemaphore = false; }
                // The help group is removed only when its item exists, leaving a toolbar without
                // it untouched.
                if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help) != null) { MainActivity.BottomToolbar.Menu.RemoveGroup(Resource.Id.GrupoAyudaBottom); }
                Dispose();
            }
            catch { }
        }

        public void ToolbarBottom_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            if (e.Item.ItemId == Resource.Id.action_help)
            {
                try
                {
                    var manager = Activity.SupportFragmentManager;
                    var ft = manager.BeginTransaction();
                    // Removing an existing "dialog" fragment in the same transaction keeps at most
                    // one help dialog under that tag; AddToBackStack lets Back dismiss it.
                    var prev = manager.FindFragmentByTag("dialog");
                    if (prev != null) { ft.Remove(prev); }
                    ft.AddToBackStack(null);

                    var dialogFragment = DialogFragmentHelp.NewInstance(null);
                    // Section picks which help content the dialog shows for this step;
                    // VincAssistant3 passes 6.
                    dialogFragment.Section = 3;
                    dialogFragment.Show(ft, "dialog");

                    // Switches to the plain icon, the same one ToggleBadgeHelpItem(false) sets.
                    MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help).SetIcon(Resource.Drawable.baseline_live_help_white_48);
                }
                catch { }
            }
        }

        public void DelegateHandler(object sender, ExpandableListView.ChildClickEventArgs evArg)
        {
            try
            {
                // C# evaluates arguments left to right, so MyDeviceType runs first and updates
                // Device and Version before they are read as the next two arguments.
                Core.Communications.Vinculation.clsVAssistant.setDevice(MyDeviceType(evArg.GroupPosition, evArg.ChildPosition), Device, Version);

                VincAssistant2 fragment = new VincAssistant2();
                var transaction = Activity.SupportFragmentManager.BeginTransaction();
                // The four animations are enter, exit, pop-enter and pop-exit, in that order.
                transaction.SetCustomAnimations(Resource.Animation.Enter_Left_Animation, Resource.Animation.Exit_Right_Animation, Resource.Animation.Enter_Rihgt_Animation, Resource.Animation.Exit_Left_Animation);
                transaction.Replace(Resource.Id.fragment_container, fragment);
                // The entry is named "VincAssistant2", a name VincAssistant3's exit button pops
                // by.
                transaction.AddToBackStack("VincAssistant2");
                transaction.Commit();
            }
            catch (Exception exception)
            {
                // A failure is only logged and the user stays on this step.
                Console.WriteLine(exception.ToString());
            }
        }

        private void Init(View view)
        {
            Am = new AnimationManager(Activity);
            // Because HelpActive is set true here, OnCreateView shows the "_b" help icon on
            // creation.
            HelpActive = true;
            
            ImgArrow = view.FindViewById<AppCompatImageView>(Resource.Id.imgArrow);
            ImgNumber = view.FindViewById<AppCompatImageView>(Resource.Id.imgNumber);
            RlTextInfo = view.FindViewById<RelativeLayout>(Resource.Id.rl_text_info);
            TViewStepInfo = view.FindViewById<TextView>(Resource.Id.textviewStepInfo);

            MyExpandableListview = view.FindViewById<ExpandableListView>(Resource.Id.expandableListView);

            InitWidget();
        }

        public void InitWidget()
        {
            ImgNumber.SetImageResource(Resource.Drawable.emoji_step1_letter_48);
            TViewStepInfo.Text = GetString(Resource.String.VincAsistente_Text_1);
        }

        public void InitAnimationWidget()
        {
            Am.InitAnimationSlideInTop(ImgNumber);
            Am.InitAnimationSlideInTop(ImgArrow);
            Am.InitAnimationFadeInContainer(RlTextInfo);
        }

        public void SetDeviceList()
        {
            try
            {
                // SetData returns null on failure; the list is then left without an adapter or
                // click handler.
                mAdapter = SetData(Activity);

                if (mAdapter != null)
                {
                    MyExpandableListview.SetAdapter(mAdapter);
                    // This subscription runs on every resume, so the previous one is removed first
                    // and a single child click fires DelegateHandler once.
                    MyExpandableListview.ChildClick -= DelegateHandler;
                    MyExpandableListview.ChildClick += DelegateHandler;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        private VincAssistant1ListAdapter SetData(Activity activity)
        {
            try
            {
                // Children are keyed by group name, and the group order here must match
                // MyDeviceType: group 0 has two children, group 1 has one.
                List<string> Group1 = new List<string>();
                Group1.Add("Dispositivos V.1");
                Group1.Add("Dispositivos V.2");

                List<string> Group2 = new List<string>();
                Group2.Add("Dispositivos V.1");

                List<string> groups = new List<string>();
                groups.Add("BralaLia Compact");
                groups.Add("BralaLia Essential");

                Dictionary<string, List<string>> childs = new Dictionary<string, List<string>>();
                childs.Add(groups[0], Group1);
                childs.Add(groups[1], Group2);

                return new VincAssistant1ListAdapter(activity, groups, childs);
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.ToString());
                return null;
            }
        }

        /// <summary>
        /// Example: (0, 1) sets Device "COMPACT", Version 2 and returns 2; (1, 0) sets "ESSENTIAL",
        /// 1 and returns 3. For group 1, childPosition is ignored.
        /// </summary>
        public int MyDeviceType(int groupPosition, int childPosition)
        {
            switch (groupPosition)
            {
                case 0:
                    if (childPosition == 0)
                    {
                        Device = "COMPACT";
                        Version = 1;
                        return 1;
                    }
                    else
                    {
                        Device = "COMPACT";
                        Version = 2;
                        return 2;
                    }
                case 1:
                    Device = "ESSENTIAL";
                    Version = 1;
                    return 3;
                // Reached only for a groupPosition other than 0 or 1; Device keeps whatever value
                // it held before.
                default:
                    Version = 0;
                    return 0;
            }
        }

        #region Help dialog
        /// <summary>
        /// A menuId of 0 inflates nothing, and the FindItem check keeps the menu from being
        /// inflated again when the help item is already present.
        /// </summary>
        private void InitBottomToolBar(int menuId = 0)
        {
            MainActivity = (DrawerActivityPrincipal)Activity;
            if (menuId != 0 && MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help) == null)
            {
                MainActivity.BottomToolbar.InflateMenu(menuId);
            }
        }

        /// <summary>
        /// True sets the "_b" icon, false the plain one; nothing happens when the help item is
        /// absent.
        /// </summary>
        private void ToggleBadgeHelpItem(bool helpActive)
        {
            if (MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help) != null)
            {
                if (helpActive) { MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help).SetIcon(Resource.Drawable.baseline_live_help_white_48_b); }
                else { MainActivity.BottomToolbar.Menu.FindItem(Resource.Id.action_help).SetIcon(Resource.Drawable.baseline_live_help_white_48); }
            }
        }
        #endregion

        /// <summary>
        /// Called from OnDestroy after base.OnDestroy. Each step sits in its own try, so a failure
        /// in one does not stop the next, and a full garbage collection is forced at the end.
        /// </summary>
        public void Dispose()
        {

            try
            {
                ImgArrow = null;
                ImgNumber = null;
                TViewStepInfo = null;
                RlTextInfo = null;
                mAdapter = null;
                MyExpandableListview = null;
            }
            catch { }

            try
            {
                ImgArrow.Dispose();
                ImgNumber.Dispose();
                RlTextInfo.Dispose();
                TViewStepInfo.Dispose();
                mAdapter.Dispose();
                MyExpandableListview.Dispose();
            }
            catch { }

            try
            {
                MyExpandableListview.ChildClick -= DelegateHandler;
            }
            catch { }

            GC.Collect();
        }
    }

    public class VincAssistant1ListAdapter : BaseExpandableListAdapter
    {
        Context MyContext;
        List<string> ListGroup;
        /// <summary>
        /// Maps each group name to its child labels; each name in ListGroup must be a key here.
        /// </summary>
        Dictionary<string, List<string>> ListChild;

        public override int GroupCount { get { return ListGroup.Count; } }
        /// <summary>
        /// Ids are plain positions, so they are reported as not stable.
        /// </summary>
        public override bool HasStableIds { get { return false; } }
        public VincAssistant1ListAdapter(Context context, List<string> listGroup, Dictionary<string, List<string>> lstChild)
        {
            MyContext = context;
            ListGroup = listGroup;
            ListChild = lstChild;
        }
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            List<string> ListPhone = new List<string>();
            // The out argument replaces the empty list, so it is the dictionary's list for this
            // group that is indexed.
            ListChild.TryGetValue(ListGroup[groupPosition], out ListPhone);
            // The string becomes a Java.Lang.Object through Xamarin's conversion; GetChildView
            // casts it back to string.
            return (Java.Lang.Object)ListPhone[childPosition];
        }

        public override long GetChildId(int groupPosition, int childPosition)
        {
            // The id is only the position within the group, so the same ids repeat across groups.
            return childPosition;
        }

        public override int GetChildrenCount(int groupPosition)
        {
            List<string> ListPhone = new List<string>();
            ListChild.TryGetValue(ListGroup[groupPosition], out ListPhone);
            return ListPhone.Count;
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            // A recycled row is reused; a new one is inflated only when none is offered.
            if (convertView == null)
            {
                convertView = ((LayoutInflater)MyContext.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.ExpandableListView_Child, null);
            }

            TextView viewChild = convertView.FindViewById<TextView>(
                Resource.Id.layout_child);

            string strChild = (string)GetChild(groupPosition, childPosition);
            viewChild.Text = strChild;

            return convertView;
        }

        /// <summary>
        /// Overwritten by each GetGroupView call, so it only refers to the most recently bound
        /// group row.
        /// </summary>
        AppCompatImageView ImgDevice;

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return (Java.Lang.Object)ListGroup[groupPosition];
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            if (convertView == null)
            {
                convertView = ((LayoutInflater)MyContext.GetSystemService(Context.LayoutInflaterService)).Inflate(Resource.Layout.ExpandableListView_Group, null);
            }

            TextView viewGroup = convertView.FindViewById<TextView>(
                Resource.Id.layout_group);

            ImgDevice = convertView.FindViewById<AppCompatImageView>(Resource.Id.imgDevice);

            string strGroup = (string)GetGroup(groupPosition);
            // The icon is picked by exact display name; any group other than "BralaLia Essential"
            // shows the compact icon.
            if (strGroup == "BralaLia Essential")
            {
                ImgDevice.SetImageResource(Resource.Drawable.emoji_ajustes_bl_essential_48);
            }
            else
            {
                ImgDevice.SetImageResource(Resource.Drawable.emoji_ajustes_bl_compact_48);
            }
            viewGroup.Text = strGroup;

            return convertView;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            // Returning true lets ChildClick fire for every child, which DelegateHandler needs to
            // advance the wizard.
            return true;
        }
    }
}
