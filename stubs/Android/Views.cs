// Stand-in for Android.Views: the view tree built from the app's layout XML, menus from its menu XML, animations.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views.Animations;
using StandIn;

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

    [Flags]
    public enum SoftInput { AdjustPan = 32 }

    public interface IViewParent
    {
    }

    public class ContextThemeWrapper : ContextWrapper
    {
    }

    public class InflateException : Exception
    {
        public InflateException(string message) : base(message) { }
    }

    public class Window : Java.Lang.Object
    {
        public void SetBackgroundDrawable(Drawable drawable) { }
        public void SetSoftInputMode(SoftInput mode) { }
    }

    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        EventHandler _globalLayout;
        public bool IsAlive => true;

        // A layout pass follows soon after anyone listens (and after RequestLayout).
        public event EventHandler GlobalLayout
        {
            add { _globalLayout += value; Looper.Post(Raise); }
            remove { _globalLayout -= value; }
        }

        internal void Raise() => _globalLayout?.Invoke(this, EventArgs.Empty);
    }

    public class View : Java.Lang.Object
    {
        ViewTreeObserver _observer;
        ViewGroup.LayoutParams _params;

        public View(Context context) { Context = context; }
        public View(Context context, IAttributeSet attrs) : this(context) { }

        public Context Context { get; }
        public int Id { get; set; }
        public IViewParent Parent { get; internal set; }
        public virtual ViewStates Visibility { get; set; }
        public virtual bool Enabled { get; set; } = true;
        public bool Activated { get; set; }
        public bool Clickable { get; set; } = true;
        public float Alpha { get; set; } = 1;
        public ViewGroup.LayoutParams LayoutParameters { get => _params ??= new ViewGroup.LayoutParams(-1, -2); set => _params = value; }
        public ViewTreeObserver ViewTreeObserver => _observer ??= new ViewTreeObserver();

        // Attached: the tree hangs from an activity's content.
        public bool IsAttachedToWindow
        {
            get
            {
                var v = this;
                while (v.Parent is View p) v = p;
                return v is Android.Widget.FrameLayout f && f.WindowRoot;
            }
        }

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<ViewAttachedToWindowEventArgs> ViewAttachedToWindow;

        internal bool HasClick => Click != null;

        public virtual bool PerformClick()
        {
            if (Click == null) return false;
            Click(this, EventArgs.Empty);
            return true;
        }

        public bool PerformLongClick()
        {
            if (LongClick == null) return false;
            LongClick(this, new LongClickEventArgs(true));
            return true;
        }

        internal void Attached()
        {
            var h = ViewAttachedToWindow;
            if (h != null) Looper.Post(() => h(this, new ViewAttachedToWindowEventArgs(this)));
        }

        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        public virtual View FindViewById(int id) => id != 0 && Id == id ? this : null;

        public bool GetLocalVisibleRect(Rect r)
        {
            r.Set(0, 0, 1080, 1920);
            return true;
        }

        public void RequestLayout() { if (_observer != null) Looper.Post(_observer.Raise); }
        public void RefreshDrawableState() { }
        public void BuildDrawingCache() { }
        public void ClearAnimation() { }
        public void ClearFocus() { }
        // Nothing is drawn, so an animation ends as soon as it starts.
        public void StartAnimation(Animation animation) => Looper.Post(animation.End);
        public void SetBackgroundColor(Color color) { }
        public void SetBackgroundResource(int resid) { }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }
            public bool Handled { get; set; }
        }

        public class ViewAttachedToWindowEventArgs : EventArgs
        {
            public ViewAttachedToWindowEventArgs(View attachedView) { AttachedView = attachedView; }
            public View AttachedView { get; }
        }
    }

    public class ViewGroup : View, IViewParent
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context) { }
        public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public int ChildCount => Children.Count;
        public View GetChildAt(int index) => index >= 0 && index < Children.Count ? Children[index] : null;

        public virtual void AddView(View child)
        {
            if (child.Parent is ViewGroup old) old.RemoveView(child);
            Children.Add(child);
            child.Parent = this;
            if (IsAttachedToWindow) foreach (var v in Screen.Walk(child)) v.Attached();
        }

        public virtual void RemoveView(View child)
        {
            Children.Remove(child);
            if (child.Parent == this) child.Parent = null;
        }

        public virtual void RemoveAllViews()
        {
            foreach (var c in Children) c.Parent = null;
            Children.Clear();
        }

        public override View FindViewById(int id)
        {
            var me = base.FindViewById(id);
            if (me != null) return me;
            foreach (var c in Children.ToList())
            {
                var v = c.FindViewById(id);
                if (v != null) return v;
            }
            return null;
        }

        public class LayoutParams : Java.Lang.Object
        {
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; set; }
            public int Height { get; set; }
        }
    }

    // Builds views from Resources/layout/<name>.xml.
    public class LayoutInflater : Java.Lang.Object
    {
        internal static readonly XNamespace A = "http://schemas.android.com/apk/res/android";
        readonly Context _context;

        public LayoutInflater(Context context) { _context = context; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var name = Apk.Name("Layout", resource);
            var xml = Apk.Xml("layout", name) ?? throw new InflateException("Binary XML file: layout resource #0x" + resource.ToString("x") + " (" + name + ") not found");
            if (xml.Name.LocalName == "merge")
            {
                foreach (var c in xml.Elements()) root.AddView(Build(c));
                return root;
            }
            var view = Build(xml);
            if (root != null && attachToRoot)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        static readonly Dictionary<string, Type> _plain = new Dictionary<string, Type>
        {
            ["Button"] = typeof(AndroidX.AppCompat.Widget.AppCompatButton),
            ["ImageView"] = typeof(AndroidX.AppCompat.Widget.AppCompatImageView),
            ["ImageButton"] = typeof(AndroidX.AppCompat.Widget.AppCompatImageButton),
            ["androidx.cardview.widget.CardView"] = typeof(Google.Android.Material.Card.MaterialCardView),
        };
        static Dictionary<string, Type> _known;

        internal static Type ViewType(string name, bool hasChildren)
        {
            if (_plain.TryGetValue(name, out var t)) return t;
            if (_known == null)
            {
                var k = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
                foreach (var x in typeof(View).Assembly.GetTypes().Where(x => typeof(View).IsAssignableFrom(x) && !x.IsAbstract && x.IsPublic))
                {
                    k[x.FullName] = x;
                    if (x.Namespace == "Android.Widget" || x.Namespace == "Android.Views" || x.Namespace == "Android.Webkit") k[x.Name] = x;
                }
                _known = k;
            }
            if (_known.TryGetValue(name, out t) || (name.StartsWith("com.") && _known.TryGetValue(name.Substring(4), out t))) return t;
            if (name.Contains('.'))
            {
                t = Apk.FindType(name);
                if (t != null && typeof(View).IsAssignableFrom(t)) return t;
            }
            return hasChildren ? typeof(Android.Widget.LinearLayout) : typeof(View);
        }

        internal View Build(XElement e)
        {
            var name = e.Name.LocalName;
            if (name == "include")
            {
                var inc = Apk.Xml("layout", ((string)e.Attribute("layout"))?.Replace("@layout/", ""));
                var v = Build(inc);
                var incId = (string)e.Attribute(A + "id");
                if (incId != null) v.Id = IdOf(incId);
                return v;
            }
            if (name == "view") name = (string)e.Attribute("class") ?? "View";
            var type = ViewType(name, e.HasElements);
            var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            var view = ctor != null ? (View)ctor.Invoke(new object[] { _context, null }) : (View)Activator.CreateInstance(type, _context);
            var id = (string)e.Attribute(A + "id");
            if (id != null) view.Id = IdOf(id);
            var vis = (string)e.Attribute(A + "visibility");
            if (vis == "gone") view.Visibility = ViewStates.Gone;
            else if (vis == "invisible") view.Visibility = ViewStates.Invisible;
            if ((string)e.Attribute(A + "enabled") == "false") view.Enabled = false;
            if (view is Android.Widget.TextView tv)
            {
                var text = (string)e.Attribute(A + "text");
                if (text != null) tv.Text = Apk.Text(text);
                tv.Hint = Apk.Text((string)e.Attribute(A + "hint"));
            }
            if (view is Android.Widget.CompoundButton cb && (string)e.Attribute(A + "checked") == "true") cb.SetCheckedSilently(true);
            if (view is ViewGroup g)
                foreach (var c in e.Elements()) g.AddView(Build(c));
            return view;
        }

        internal static int IdOf(string id)
        {
            int slash = id.IndexOf('/');
            return Apk.Id("Id", slash >= 0 ? id.Substring(slash + 1) : id);
        }
    }

    public interface IMenuItem
    {
        int ItemId { get; }
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetVisible(bool visible);
    }

    public interface IMenu
    {
        void Clear();
        IMenuItem FindItem(int id);
        void RemoveGroup(int groupId);
        void RemoveItem(int id);
    }

    internal sealed class MenuItem : Java.Lang.Object, IMenuItem
    {
        public int ItemId { get; set; }
        public int GroupId { get; set; }
        public bool Visible = true;
        public bool Enabled = true;
        public string Title;
        public IMenuItem SetEnabled(bool enabled) { Enabled = enabled; return this; }
        public IMenuItem SetIcon(int iconRes) => this;
        public IMenuItem SetVisible(bool visible) { Visible = visible; return this; }
    }

    internal sealed class Menu : Java.Lang.Object, IMenu
    {
        public readonly List<MenuItem> Items = new List<MenuItem>();
        public Menu(Context context) { }
        public void Clear() { lock (Items) Items.Clear(); }
        public IMenuItem FindItem(int id) { lock (Items) return Items.FirstOrDefault(i => i.ItemId == id); }
        public void RemoveGroup(int groupId) { lock (Items) Items.RemoveAll(i => i.GroupId == groupId && groupId != 0); }
        public void RemoveItem(int id) { lock (Items) Items.RemoveAll(i => i.ItemId == id); }
    }

    // Reads Resources/menu/<name>.xml into a menu (groups and sub-menus flattened).
    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context) { }

        public void Inflate(int menuRes, IMenu menu)
        {
            var name = Apk.Name("Menu", menuRes);
            var xml = Apk.Xml("menu", name) ?? throw new InflateException("menu resource #0x" + menuRes.ToString("x") + " (" + name + ") not found");
            Add((Menu)menu, xml, 0);
        }

        static void Add(Menu menu, XElement e, int group)
        {
            foreach (var c in e.Elements())
            {
                var id = (string)c.Attribute(LayoutInflater.A + "id");
                switch (c.Name.LocalName)
                {
                    case "group": Add(menu, c, id == null ? 0 : LayoutInflater.IdOf(id)); break;
                    case "menu": Add(menu, c, group); break;
                    case "item":
                        lock (menu.Items)
                            menu.Items.Add(new MenuItem
                            {
                                ItemId = id == null ? 0 : LayoutInflater.IdOf(id),
                                GroupId = group,
                                Title = Apk.Text((string)c.Attribute(LayoutInflater.A + "title")),
                                Visible = (string)c.Attribute(LayoutInflater.A + "visible") != "false",
                                Enabled = (string)c.Attribute(LayoutInflater.A + "enabled") != "false",
                            });
                        Add(menu, c, group);
                        break;
                }
            }
        }
    }
}

namespace Android.Views.Animations
{
    public enum RepeatMode { Restart = 1, Reverse = 2, Infinite = -1 }

    public class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }
        public RepeatMode RepeatMode { get; set; }
        public void Reset() { }
        public event EventHandler AnimationEnd;
        internal void End() => AnimationEnd?.Invoke(this, EventArgs.Empty);
    }

    public class AnimationUtils : Java.Lang.Object
    {
        public static Animation LoadAnimation(Context context, int id) => new Animation();
    }
}

namespace Android.Util
{
    public interface IAttributeSet
    {
    }

    public sealed class Log : Java.Lang.Object
    {
        public static int Debug(string tag, string msg) { Console.Error.WriteLine("D/" + tag + ": " + msg); return 0; }
        public static int Debug(string tag, string format, params object[] args) => Debug(tag, string.Format(format, args));
        public static int Info(string tag, string msg) { Console.Error.WriteLine("I/" + tag + ": " + msg); return 0; }
    }
}
