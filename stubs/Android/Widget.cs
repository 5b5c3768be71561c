// Stand-in for Android.Widget: text, buttons, layouts, adapters and the adapter views that really build their items.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using StandIn;

namespace Android.Widget
{
    public enum ToastLength { Short = 0, Long = 1 }

    public class Toast : Java.Lang.Object
    {
        string _text;
        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast { _text = text };
        public static Toast MakeText(Context context, int resId, ToastLength duration) => new Toast { _text = Apk.String(resId) };
        public void Show() => Output.Say("TOAST: " + _text);
    }

    public class FrameLayout : ViewGroup
    {
        internal bool WindowRoot;
        public FrameLayout(Context context) : base(context) { }
        public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
        public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context) { }
        public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AbsoluteLayout : ViewGroup
    {
        public AbsoluteLayout(Context context) : base(context) { }
        public AbsoluteLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ScrollView : FrameLayout
    {
        public ScrollView(Context context) : base(context) { }
        public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context) : base(context) { }
        public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class TextView : View
    {
        string _text = "";

        public TextView(Context context) : base(context) { }
        public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public string Hint { get; set; }
        public InputTypes InputType { get; set; }

        public string Text
        {
            get => _text;
            set
            {
                var old = _text;
                _text = value ?? "";
                if (old != _text) TextChanged?.Invoke(this, new TextChangedEventArgs(_text, 0, old.Length, _text.Length));
            }
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public void SetTextColor(Color color) { }
        public void SetTextColor(ColorStateList colors) { }
        public void SetHighlightColor(Color color) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
        public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public void SetSelection(int index) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
        public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public abstract class CompoundButton : Button
    {
        bool _checked;

        protected CompoundButton(Context context) : base(context) { }
        protected CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
            }
        }

        internal void SetCheckedSilently(bool value) => _checked = value;

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        // A tap toggles, then runs the click listeners.
        public override bool PerformClick()
        {
            Checked = !Checked;
            base.PerformClick();
            return true;
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
            public bool IsChecked { get; }
        }
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
        public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
        public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class RadioButton : CompoundButton
    {
        public RadioButton(Context context) : base(context) { }
        public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public ImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int ImageResource;   // the last drawable id set, for tests
        public void SetImageResource(int resId) { ImageResource = resId; }
        public void SetImageDrawable(Drawable drawable) { ImageResource = drawable?.ResId ?? 0; }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context) { }
        public ImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    // ---- adapters ----

    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
    }

    public interface IListAdapter : IAdapter { }

    public interface ISpinnerAdapter : IAdapter { }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        internal event Action Changed;
        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public virtual long GetItemId(int position) => position;
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public void NotifyDataSetChanged() => Changed?.Invoke();
        public void NotifyDataSetInvalidated() => Changed?.Invoke();
    }

    public class ArrayAdapter : BaseAdapter
    {
        readonly Context _context;
        readonly int _resource;
        internal readonly List<object> Items;
        bool _notifyOnChange = true;

        public ArrayAdapter(Context context, int resource, System.Collections.IList objects)
        {
            _context = context;
            _resource = resource;
            Items = objects == null ? new List<object>() : objects.Cast<object>().ToList();
        }

        public Context Context => _context;
        public override int Count { get { lock (Items) return Items.Count; } }
        public override Java.Lang.Object GetItem(int position) => Wrap(Items[position]);
        public void SetNotifyOnChange(bool notifyOnChange) => _notifyOnChange = notifyOnChange;
        internal void Changes() { if (_notifyOnChange) NotifyDataSetChanged(); }

        internal static Java.Lang.Object Wrap(object o) => o as Java.Lang.Object ?? (o == null ? null : new Java.Lang.Object.Boxed(o));

        // Android's own: the item layout's TextView shows the item's text.
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View v;
            if (_resource == Android.Resource.Layout.SimpleSpinnerItem || Apk.Name("Layout", _resource) == null) v = new TextView(_context);
            else v = new LayoutInflater(_context).Inflate(_resource, parent, false);
            var tv = v as TextView ?? Screen.Walk(v).OfType<TextView>().FirstOrDefault();
            if (tv != null) tv.Text = Items[position]?.ToString();
            return v;
        }
    }

    public class ArrayAdapter<T> : ArrayAdapter
    {
        public ArrayAdapter(Context context, int textViewResourceId) : base(context, textViewResourceId, null) { }
        public ArrayAdapter(Context context, int textViewResourceId, IList<T> objects) : base(context, textViewResourceId, (System.Collections.IList)(objects as System.Collections.IList ?? objects?.ToList())) { }

        public new T GetItem(int position) { lock (Items) return (T)Items[position]; }
        public void Add(T item) { lock (Items) Items.Add(item); Changes(); }
        public void AddAll(ICollection<T> collection) { lock (Items) Items.AddRange(collection.Cast<object>()); Changes(); }
        public void Clear() { lock (Items) Items.Clear(); Changes(); }
        public void Remove(T item) { lock (Items) Items.Remove(item); Changes(); }
    }

    public interface IExpandableListAdapter
    {
        int GroupCount { get; }
        int GetChildrenCount(int groupPosition);
        View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        void OnGroupExpanded(int groupPosition);
        void OnGroupCollapsed(int groupPosition);
    }

    public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter
    {
        internal event Action Changed;
        public abstract int GroupCount { get; }
        public abstract bool HasStableIds { get; }
        public abstract Java.Lang.Object GetChild(int groupPosition, int childPosition);
        public abstract long GetChildId(int groupPosition, int childPosition);
        public abstract int GetChildrenCount(int groupPosition);
        public abstract View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
        public abstract Java.Lang.Object GetGroup(int groupPosition);
        public abstract long GetGroupId(int groupPosition);
        public abstract View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
        public abstract bool IsChildSelectable(int groupPosition, int childPosition);
        public virtual void OnGroupCollapsed(int groupPosition) { }
        public virtual void OnGroupExpanded(int groupPosition) { }
        public void NotifyDataSetChanged() => Changed?.Invoke();
        public void NotifyDataSetInvalidated() => Changed?.Invoke();
    }

    // ---- adapter views: their children are the item views the adapter makes ----

    public abstract class AdapterView : ViewGroup
    {
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal abstract IAdapter RawAdapter { get; }
        internal int Count => RawAdapter?.Count ?? 0;
        public int SelectedItemPosition { get; private set; } = -1;
        public Java.Lang.Object SelectedItem => SelectedItemPosition >= 0 && SelectedItemPosition < Count ? RawAdapter.GetItem(SelectedItemPosition) : null;

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public virtual void SetSelection(int position)
        {
            SelectedItemPosition = position;
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, GetChildAt(position), position, position));
        }

        // A tap on item `position` (host "pick").
        internal virtual void Pick(int position)
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs(this, GetChildAt(position), position, position));
        }

        internal void LongPick(int position)
        {
            ItemLongClick?.Invoke(this, new ItemLongClickEventArgs(true, this, GetChildAt(position), position, position));
        }

        internal virtual void Rebuild()
        {
            RemoveAllViews();
            var a = RawAdapter;
            if (a == null) return;
            for (int i = 0; i < a.Count; i++) AddView(a.GetView(i, null, this));
        }

        protected void Watch(IAdapter old, IAdapter adapter)
        {
            if (old is BaseAdapter ob) ob.Changed -= Rebuild;
            if (adapter is BaseAdapter b) b.Changed += Rebuild;
            Looper.RunOnUi(Rebuild);
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) { Handled = handled; Parent = parent; View = view; Position = position; Id = id; }
            public bool Handled { get; set; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        T _adapter;
        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        internal override IAdapter RawAdapter => _adapter;

        public virtual T Adapter
        {
            get => _adapter;
            set { var old = _adapter; _adapter = value; Watch(old, value); }
        }
    }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public int DividerHeight { get; set; }
    }

    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        protected AbsSpinner(Context context) : base(context) { }
        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }

        // The first item is selected (and reported) once the spinner gets its items.
        public override ISpinnerAdapter Adapter
        {
            get => base.Adapter;
            set
            {
                base.Adapter = value;
                if (value != null && value.Count > 0) Looper.Post(() => { if (SelectedItemPosition < 0) SetSelection(0); });
            }
        }

        internal override void Pick(int position) => SetSelection(position);
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class ExpandableListView : ListView
    {
        IExpandableListAdapter _adapter;
        readonly HashSet<int> _expanded = new HashSet<int>();
        readonly List<(int group, int child)> _rows = new List<(int, int)>();

        public ExpandableListView(Context context) : base(context) { }
        public ExpandableListView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public event EventHandler<ChildClickEventArgs> ChildClick;

        public void SetAdapter(IExpandableListAdapter adapter)
        {
            if (_adapter is BaseExpandableListAdapter old) old.Changed -= Rebuild;
            _adapter = adapter;
            if (adapter is BaseExpandableListAdapter b) b.Changed += Rebuild;
            Looper.RunOnUi(Rebuild);
        }

        public void SetGroupIndicator(Drawable groupIndicator) { }
        public bool IsGroupExpanded(int groupPosition) => _expanded.Contains(groupPosition);

        public bool ExpandGroup(int groupPosition)
        {
            if (!_expanded.Add(groupPosition)) return false;
            _adapter?.OnGroupExpanded(groupPosition);
            Rebuild();
            return true;
        }

        public bool CollapseGroup(int groupPosition)
        {
            if (!_expanded.Remove(groupPosition)) return false;
            _adapter?.OnGroupCollapsed(groupPosition);
            Rebuild();
            return true;
        }

        internal override void Rebuild()
        {
            RemoveAllViews();
            _rows.Clear();
            if (_adapter == null) return;
            for (int g = 0; g < _adapter.GroupCount; g++)
            {
                AddView(_adapter.GetGroupView(g, _expanded.Contains(g), null, this));
                _rows.Add((g, -1));
                if (!_expanded.Contains(g)) continue;
                int n = _adapter.GetChildrenCount(g);
                for (int c = 0; c < n; c++)
                {
                    AddView(_adapter.GetChildView(g, c, c == n - 1, null, this));
                    _rows.Add((g, c));
                }
            }
        }

        // Host "pick": a row of the shown list; a group row toggles, a child row is a child click.
        internal override void Pick(int position)
        {
            if (position < 0 || position >= _rows.Count) return;
            var (g, c) = _rows[position];
            if (c < 0) { if (IsGroupExpanded(g)) CollapseGroup(g); else ExpandGroup(g); }
            else ChildClick?.Invoke(this, new ChildClickEventArgs(this, GetChildAt(position), g, c, c));
        }

        public class ChildClickEventArgs : EventArgs
        {
            public ChildClickEventArgs(ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
            {
                Parent = parent; ClickedView = clickedView; GroupPosition = groupPosition; ChildPosition = childPosition; Id = id;
            }
            public bool Handled { get; set; }
            public ExpandableListView Parent { get; }
            public View ClickedView { get; }
            public int GroupPosition { get; }
            public int ChildPosition { get; }
            public long Id { get; }
        }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes { Null = 0, ClassText = 1, TextVariationPassword = 128, TextVariationVisiblePassword = 144 }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string text, int start, int before, int after) { Text = text; Start = start; BeforeCount = before; AfterCount = after; }
        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }
}

namespace Android.Text.Format
{
    public class Formatter : Java.Lang.Object
    {
        public static string FormatIpAddress(int ipv4Address)
        {
            uint a = (uint)ipv4Address;
            return (a & 0xff) + "." + ((a >> 8) & 0xff) + "." + ((a >> 16) & 0xff) + "." + ((a >> 24) & 0xff);
        }
    }
}
