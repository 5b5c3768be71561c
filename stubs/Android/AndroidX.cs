// Stand-in for AndroidX: AppCompat activity/widgets, fragments and their manager, RecyclerView, ViewPager, DrawerLayout, notifications compat.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;
using StandIn;

namespace AndroidX.AppCompat.App
{
    public abstract class ActionBar : Java.Lang.Object
    {
        public string Title { get; set; }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) { }
        public void SetHomeButtonEnabled(bool enabled) { }
    }

    internal sealed class ToolbarActionBar : ActionBar { }

    public abstract class AppCompatDelegate : Java.Lang.Object
    {
        public static bool CompatVectorFromResourcesEnabled { get; set; }
    }

    public class AppCompatActivity : AndroidX.Fragment.App.FragmentActivity
    {
        ActionBar _bar;
        public ActionBar SupportActionBar => _bar;
        public void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) => _bar = new ToolbarActionBar();
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatButton : Android.Widget.Button
    {
        public AppCompatButton(Context context) : base(context) { }
        public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatImageView : Android.Widget.ImageView
    {
        public AppCompatImageView(Context context) : base(context) { }
        public AppCompatImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatImageButton : Android.Widget.ImageButton
    {
        public AppCompatImageButton(Context context) : base(context) { }
        public AppCompatImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class SwitchCompat : Android.Widget.CompoundButton
    {
        public SwitchCompat(Context context) : base(context) { }
        public SwitchCompat(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Toolbar : ViewGroup
    {
        readonly Menu _menu;

        public Toolbar(Context context) : base(context) { _menu = new Menu(context); }
        public Toolbar(Context context, IAttributeSet attrs) : this(context) { }

        public IMenu Menu => _menu;
        internal List<Android.Views.MenuItem> Items => _menu.Items;
        public string Title { get; set; }
        public int ContentInsetStartWithNavigation { get; set; } = 72;
        public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, _menu);
        public void SetTitleTextColor(int color) { }

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        // Host "menu": a tap on one of this toolbar's items.
        internal bool Click(IMenuItem item)
        {
            if (MenuItemClick == null) return false;
            MenuItemClick(this, new MenuItemClickEventArgs(true, item));
            return true;
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }
    }
}

namespace AndroidX.CoordinatorLayout.Widget
{
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace AndroidX.Core.Content
{
    public class ContextCompat : Java.Lang.Object
    {
    }
}

namespace AndroidX.Core.App
{
    public class ActivityCompat : AndroidX.Core.Content.ContextCompat
    {
        // Permissions are granted at once.
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var granted = permissions.Select(p => Android.Content.PM.Permission.Granted).ToArray();
            Looper.Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, granted));
        }
    }

    public class NotificationCompat : Java.Lang.Object
    {
        public const int PriorityMax = 2;
        public const int VisibilityPublic = 1;

        public class Style : Java.Lang.Object
        {
            internal string Text;
        }

        public class BigTextStyle : Style
        {
            public BigTextStyle BigText(Java.Lang.ICharSequence cs) { Text = cs?.ToString(); return this; }
            public BigTextStyle BigText(string cs) { Text = cs; return this; }
        }

        public class Action : Java.Lang.Object
        {
            public sealed class Builder : Java.Lang.Object
            {
                public Builder(int icon, string title, PendingIntent intent) { }
                public Action Build() => new Action();
            }
        }

        public class Builder : Java.Lang.Object
        {
            string _title, _text;
            public Builder(Context context) { }
            public Builder(Context context, string channelId) { }
            public Builder AddAction(Action action) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetCategory(string category) => this;
            public Builder SetChannelId(string channelId) => this;
            public Builder SetContentIntent(PendingIntent intent) => this;
            public Builder SetContentText(Java.Lang.ICharSequence text) { _text = text?.ToString(); return this; }
            public Builder SetContentText(string text) { _text = text; return this; }
            public Builder SetContentTitle(Java.Lang.ICharSequence title) { _title = title?.ToString(); return this; }
            public Builder SetContentTitle(string title) { _title = title; return this; }
            public Builder SetPriority(int pri) => this;
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetStyle(Style style) { if (style?.Text != null) _text = style.Text; return this; }
            public Builder SetVisibility(int visibility) => this;
            public Builder SetWhen(long when) => this;
            public Notification Build() => new Notification { Title = _title, Text = _text };
        }
    }

    public sealed class NotificationManagerCompat : Java.Lang.Object
    {
        public static NotificationManagerCompat From(Context context) => new NotificationManagerCompat();
        public void Notify(int id, Notification notification) => Output.Say("NOTIFICATION: " + notification.Title + ": " + notification.Text);
    }
}

namespace AndroidX.DrawerLayout.Widget
{
    public class DrawerLayout : ViewGroup
    {
        readonly List<IDrawerListener> _listeners = new List<IDrawerListener>();

        public DrawerLayout(Context context) : base(context) { }
        public DrawerLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool IsOpen { get; private set; }

        public void AddDrawerListener(IDrawerListener listener) => _listeners.Add(listener);

        // The drawer is the second child (the first is the main content).
        View Drawer => Children.Count > 1 ? Children[1] : null;

        public void OpenDrawer(View drawerView)
        {
            IsOpen = true;
            foreach (var l in _listeners.ToList()) l.OnDrawerOpened(drawerView ?? Drawer);
        }

        public void CloseDrawer(View drawerView)
        {
            IsOpen = false;
            foreach (var l in _listeners.ToList()) l.OnDrawerClosed(drawerView ?? Drawer);
        }


        public interface IDrawerListener
        {
            void OnDrawerClosed(View drawerView);
            void OnDrawerOpened(View drawerView);
            void OnDrawerSlide(View drawerView, float slideOffset);
            void OnDrawerStateChanged(int newState);
        }
    }
}

namespace AndroidX.Legacy.App
{
    // The hamburger: the activity's home item opens or closes the drawer.
    public class ActionBarDrawerToggle : Java.Lang.Object, AndroidX.DrawerLayout.Widget.DrawerLayout.IDrawerListener
    {
        public const int HomeId = 16908332;
        readonly AndroidX.DrawerLayout.Widget.DrawerLayout _drawer;

        public ActionBarDrawerToggle(Activity activity, AndroidX.DrawerLayout.Widget.DrawerLayout drawerLayout, int drawerImageRes, int openDrawerContentDescRes, int closeDrawerContentDescRes)
        {
            _drawer = drawerLayout;
        }

        public void SyncState() { }
        public void OnConfigurationChanged(Configuration newConfig) { }

        public bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item == null || item.ItemId != HomeId) return false;
            if (_drawer.IsOpen) _drawer.CloseDrawer((View)null); else _drawer.OpenDrawer((View)null);
            return true;
        }

        public virtual void OnDrawerClosed(View drawerView) { }
        public virtual void OnDrawerOpened(View drawerView) { }
        public virtual void OnDrawerSlide(View drawerView, float slideOffset) { }
        public virtual void OnDrawerStateChanged(int newState) { }
    }
}

namespace AndroidX.RecyclerView.Widget
{
    // Binds every item of its adapter into item views (there is no scrolling).
    public class RecyclerView : ViewGroup
    {
        Adapter _adapter;
        internal readonly List<ViewHolder> Holders = new List<ViewHolder>();

        public RecyclerView(Context context) : base(context) { }
        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool HasFixedSize { get; set; }
        public void SetHasFixedSize(bool hasFixedSize) => HasFixedSize = hasFixedSize;
        public void SetLayoutManager(LayoutManager layout) { }
        public void SetItemAnimator(ItemAnimator animator) { }
        public Adapter GetAdapter() => _adapter;

        public void SetAdapter(Adapter adapter)
        {
            if (_adapter != null) _adapter.Changed -= Rebuild;
            _adapter = adapter;
            if (adapter != null) adapter.Changed += Rebuild;
            Looper.RunOnUi(Rebuild);
        }

        internal void Rebuild()
        {
            RemoveAllViews();
            Holders.Clear();
            var a = _adapter;
            if (a == null) return;
            for (int i = 0; i < a.ItemCount; i++)
            {
                var h = a.OnCreateViewHolder(this, a.GetItemViewType(i));
                h.Position = i;
                a.OnBindViewHolder(h, i);
                Holders.Add(h);
                AddView(h.ItemView);
            }
        }

        // Host "pick": a tap on the item (or on its first clickable view).
        internal void Pick(int position)
        {
            if (position < 0 || position >= Holders.Count) return;
            var v = Holders[position].ItemView;
            if (!v.PerformClick()) Screen.Walk(v).FirstOrDefault(x => x.HasClick)?.PerformClick();
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal event System.Action Changed;
            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => -1;
            public void NotifyDataSetChanged() => Post();
            void Post() { var c = Changed; if (c != null) Looper.RunOnUi(c); }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView; }
            public View ItemView { get; }
            internal int Position = -1;
            public int AdapterPosition => Position;
            public int LayoutPosition => Position;
        }

        public abstract class LayoutManager : Java.Lang.Object { }
        public abstract class ItemAnimator : Java.Lang.Object { }
    }

    public abstract class SimpleItemAnimator : RecyclerView.ItemAnimator { }

    public class DefaultItemAnimator : SimpleItemAnimator { }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;
        public LinearLayoutManager(Context context) { }
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { }
    }
}

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        internal event System.Action Changed;
        public abstract int Count { get; }
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        public string GetPageTitle(int position) => GetPageTitleFormatted(position)?.ToString();
        public virtual int GetItemPosition(Java.Lang.Object @object) => -1;
        public void NotifyDataSetChanged() => Changed?.Invoke();
        internal abstract void Show(ViewPager pager, int position);
    }

    // Shows the adapter's current page (only that one is made).
    public class ViewPager : ViewGroup
    {
        PagerAdapter _adapter;
        int _current;

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null) _adapter.Changed -= Populate;
                _adapter = value;
                _current = 0;
                if (value != null) value.Changed += Populate;
                Looper.Post(Populate);
            }
        }

        public int CurrentItem
        {
            get => _current;
            set
            {
                if (_adapter == null || value < 0 || value >= _adapter.Count) return;
                _current = value;
                Populate();
            }
        }

        void Populate()
        {
            if (_adapter != null && _adapter.Count > 0) _adapter.Show(this, Math.Min(_current, _adapter.Count - 1));
        }
    }
}
