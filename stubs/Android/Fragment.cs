// Stand-in for AndroidX.Fragment.App: fragments, their manager (transactions, back stack), dialog fragments, pager adapters.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using StandIn;

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : Activity
    {
        FragmentManager _fm;
        public FragmentManager SupportFragmentManager => _fm ??= new FragmentManager(this, null);

        public override void OnBackPressed()
        {
            if (SupportFragmentManager.BackStackEntryCount > 0) SupportFragmentManager.PopBackStack();
            else base.OnBackPressed();
        }

        internal override void Lifecycle(string step) => _fm?.Lifecycle(step);

        internal override bool FragmentsMenu(IMenu menu, IMenuItem selected) => _fm != null && _fm.Menu(menu, selected);
    }

    public class Fragment : Java.Lang.Object
    {
        internal FragmentManager Manager;
        internal FragmentManager Child;
        internal bool Created, ViewMade, Started, Resumed, Detached;
        internal int ContainerId;
        internal ViewGroup ContainerView;
        internal string FragmentTag;

        public Fragment() { }

        public FragmentActivity Activity => Manager?.Host;
        public Context Context => Manager?.Host;
        public Bundle Arguments { get; set; }
        public FragmentManager FragmentManager => Manager;
        public FragmentManager ChildFragmentManager => Child ??= new FragmentManager(Manager?.Host, this);
        public Fragment ParentFragment => Manager?.Parent;
        public Fragment TargetFragment { get; private set; }
        public Resources Resources => Resources.Instance;
        public bool HasOptionsMenu { get; set; }
        public bool UserVisibleHint { get; set; } = true;
        public int Id => ContainerId;
        public string Tag => FragmentTag;
        public View View { get; internal set; }
        public bool IsVisible => Manager != null && Manager.Added.Contains(this) && ViewMade && View != null;

        public string GetString(int resId) => Apk.String(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => string.Format(Apk.String(resId), formatArgs);

        public void SetTargetFragment(Fragment fragment, int requestCode) => TargetFragment = fragment;
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
    }

    public class DialogFragment : Fragment
    {
        public const int StyleNormal = 0;
        internal Dialog ShownDialog;

        public void SetStyle(int style, int theme) { }

        public int Show(FragmentTransaction transaction, string tag)
        {
            transaction.Add(this, tag);
            return transaction.Commit();
        }

        public void Dismiss()
        {
            if (Manager != null) Manager.BeginTransaction().Remove(this).Commit();
            ShownDialog?.Dismiss();
        }
    }

    // The dialog a DialogFragment shows: its view; Back dismisses the fragment.
    internal sealed class FragmentDialog : Dialog
    {
        readonly DialogFragment _f;
        public FragmentDialog(Context context, DialogFragment f) : base(context) { _f = f; }
        internal override string Describe() => _f.GetType().Name;
        internal override void Back() { if (Cancelable) _f.Dismiss(); }
    }

    public abstract class FragmentPagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        readonly FragmentManager _fm;
        readonly Dictionary<int, Fragment> _made = new Dictionary<int, Fragment>();

        protected FragmentPagerAdapter(FragmentManager fm) { _fm = fm; }

        public abstract Fragment GetItem(int position);

        // The shown page's fragment is attached into the pager, the others detached.
        internal override void Show(AndroidX.ViewPager.Widget.ViewPager pager, int position)
        {
            foreach (var kv in _made.ToList())
                if (kv.Key != position && !kv.Value.Detached)
                {
                    kv.Value.UserVisibleHint = false;
                    _fm.DetachNow(kv.Value);
                }
            if (!_made.TryGetValue(position, out var f))
            {
                f = GetItem(position);
                _made[position] = f;
                f.UserVisibleHint = true;
                _fm.AddNow(f, pager.Id, pager, "android:switcher:" + pager.Id + ":" + position);
            }
            else if (f.Detached)
            {
                f.UserVisibleHint = true;
                _fm.AttachNow(f);
            }
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager _fm;
        internal readonly List<(string op, int container, Fragment f, string tag)> Ops = new List<(string, int, Fragment, string)>();
        internal string BackStackName;
        internal bool ToBackStack;

        internal FragmentTransaction(FragmentManager fm) { _fm = fm; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Op("add", containerViewId, fragment, null);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Op("add", containerViewId, fragment, tag);
        public FragmentTransaction Add(Fragment fragment, string tag) => Op("add", 0, fragment, tag);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Op("replace", containerViewId, fragment, null);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Op("replace", containerViewId, fragment, tag);
        public FragmentTransaction Remove(Fragment fragment) => Op("remove", 0, fragment, null);
        public FragmentTransaction Attach(Fragment fragment) => Op("attach", 0, fragment, null);
        public FragmentTransaction Detach(Fragment fragment) => Op("detach", 0, fragment, null);
        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;

        public FragmentTransaction AddToBackStack(string name)
        {
            ToBackStack = true;
            BackStackName = name;
            return this;
        }

        FragmentTransaction Op(string op, int container, Fragment f, string tag)
        {
            if (f != null) Ops.Add((op, container, f, tag));
            return this;
        }

        // Runs on the UI queue after the current step, as Android does.
        public int Commit()
        {
            Looper.Post(() => _fm.Run(this));
            return ToBackStack ? _fm.BackStackEntryCount : -1;
        }

    }

    public class FragmentManager : Java.Lang.Object
    {
        internal readonly FragmentActivity Host;
        internal readonly Fragment Parent;
        internal readonly List<Fragment> Added = new List<Fragment>();
        readonly List<(string name, List<(string op, Fragment f, int container, ViewGroup view, string tag)> undo)> _back = new List<(string, List<(string, Fragment, int, ViewGroup, string)>)>();

        internal FragmentManager(FragmentActivity host, Fragment parent) { Host = host; Parent = parent; }

        public int BackStackEntryCount { get { lock (_back) return _back.Count; } }
        public IList<Fragment> Fragments { get { lock (Added) return Added.ToList(); } }

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public Fragment FindFragmentById(int id)
        {
            lock (Added) return Added.LastOrDefault(f => f.ContainerId == id && !f.Detached) ?? Added.LastOrDefault(f => f.ContainerId == id);
        }

        public Fragment FindFragmentByTag(string tag)
        {
            lock (Added) return Added.LastOrDefault(f => f.FragmentTag == tag);
        }

        public void PopBackStack() => Looper.Post(() => Pop(null, 0));
        public void PopBackStack(string name, int flags) => Looper.Post(() => Pop(name, flags));
        public bool PopBackStackImmediate() => Pop(null, 0);

        internal IEnumerable<Fragment> AllVisible()
        {
            foreach (var f in Fragments.Where(f => !f.Detached && f.ViewMade))
            {
                yield return f;
                if (f.Child != null) foreach (var c in f.Child.AllVisible()) yield return c;
            }
        }

        ViewGroup Container(int id)
        {
            if (id == 0) return null;
            var root = Parent != null ? Parent.View : Host?.Content;
            return root?.FindViewById(id) as ViewGroup;
        }

        internal void Run(FragmentTransaction t)
        {
            var undo = new List<(string op, Fragment f, int container, ViewGroup view, string tag)>();
            foreach (var (op, container, f, tag) in t.Ops)
            {
                switch (op)
                {
                    case "replace":
                        List<Fragment> old;
                        lock (Added) old = Added.Where(x => x.ContainerId == container && x != f).ToList();
                        foreach (var o in old)
                        {
                            undo.Add(("add", o, o.ContainerId, o.ContainerView, o.FragmentTag));
                            RemoveNow(o, t.ToBackStack);
                        }
                        goto case "add";
                    case "add":
                        AddNow(f, container, Container(container), tag);
                        undo.Add(("remove", f, 0, null, null));
                        break;
                    case "remove":
                        undo.Add(("add", f, f.ContainerId, f.ContainerView, f.FragmentTag));
                        RemoveNow(f, t.ToBackStack);
                        break;
                    case "detach":
                        DetachNow(f);
                        undo.Add(("attach", f, 0, null, null));
                        break;
                    case "attach":
                        AttachNow(f);
                        undo.Add(("detach", f, 0, null, null));
                        break;
                }
            }
            if (t.ToBackStack) lock (_back) _back.Add((t.BackStackName, undo));
            Invalidate();
        }

        bool Pop(string name, int flags)
        {
            int count;
            lock (_back)
            {
                if (_back.Count == 0) return false;
                if (name == null && (flags & 1) == 0) count = 1;
                else if (name == null) count = _back.Count;
                else
                {
                    int i = _back.FindLastIndex(e => e.name == name);
                    if (i < 0) return false;
                    if ((flags & 1) != 0) while (i > 0 && _back[i - 1].name == name) i--;
                    else i++;
                    count = _back.Count - i;
                }
            }
            for (int k = 0; k < count; k++)
            {
                List<(string op, Fragment f, int container, ViewGroup view, string tag)> undo;
                lock (_back)
                {
                    if (_back.Count == 0) break;
                    undo = _back[_back.Count - 1].undo;
                    _back.RemoveAt(_back.Count - 1);
                }
                for (int j = undo.Count - 1; j >= 0; j--)
                {
                    var u = undo[j];
                    switch (u.op)
                    {
                        case "remove": RemoveNow(u.f, false); break;
                        case "add": AddNow(u.f, u.container, u.view ?? Container(u.container), u.tag); break;
                        case "attach": AttachNow(u.f); break;
                        case "detach": DetachNow(u.f); break;
                    }
                }
            }
            Invalidate();
            return count > 0;
        }

        void Invalidate()
        {
            if (Host != null && !Host.Destroyed) ActivityStackMenu(Host);
        }

        static void ActivityStackMenu(Activity a) => a.InvalidateOptionsMenu();

        internal void AddNow(Fragment f, int container, ViewGroup view, string tag)
        {
            f.Manager = this;
            f.ContainerId = container;
            f.ContainerView = view;
            if (tag != null) f.FragmentTag = tag;
            f.Detached = false;
            lock (Added) { Added.Remove(f); Added.Add(f); }
            if (!f.Created)
            {
                f.OnAttach(Host);
                f.OnCreate(null);
                f.Created = true;
            }
            MakeView(f);
        }

        void MakeView(Fragment f)
        {
            var inflater = new LayoutInflater(Host);
            f.View = f.OnCreateView(inflater, f.ContainerView, null);
            f.ViewMade = true;
            if (f.View != null && f.ContainerView != null) f.ContainerView.AddView(f.View);
            if (f is DialogFragment df && f.ContainerView == null)
            {
                df.ShownDialog = new FragmentDialog(Host, df);
                df.ShownDialog.SetContentView(f.View);
                df.ShownDialog.Show();
            }
            if (Host != null && Host.Started) { f.OnStart(); f.Started = true; f.Child?.Lifecycle("start"); }
            if (Host != null && Host.Resumed) { f.OnResume(); f.Resumed = true; f.Child?.Lifecycle("resume"); }
        }

        void DropView(Fragment f)
        {
            if (f.Resumed) { f.Child?.Lifecycle("pause"); f.Resumed = false; f.OnPause(); }
            if (f.Started) { f.Child?.Lifecycle("stop"); f.Started = false; f.OnStop(); }
            if (f.ViewMade)
            {
                f.ViewMade = false;
                if (f.View?.Parent is ViewGroup p) p.RemoveView(f.View);
                if (f is DialogFragment df) df.ShownDialog?.Dismiss();
                f.View = null;
            }
        }

        // Kept for the back stack: only the view goes; otherwise the fragment is destroyed.
        internal void RemoveNow(Fragment f, bool keep)
        {
            DropView(f);
            lock (Added) Added.Remove(f);
            if (!keep && f.Created)
            {
                f.Child?.Lifecycle("destroy");
                f.Created = false;
                f.OnDestroy();
                f.OnDetach();
            }
        }

        internal void DetachNow(Fragment f)
        {
            f.Detached = true;
            DropView(f);
        }

        internal void AttachNow(Fragment f)
        {
            if (!f.Detached) return;
            f.Detached = false;
            MakeView(f);
        }

        // The host's lifecycle reaches its fragments.
        internal void Lifecycle(string step)
        {
            foreach (var f in Fragments.Where(f => !f.Detached && f.ViewMade))
            {
                switch (step)
                {
                    case "start": if (!f.Started) { f.Started = true; f.OnStart(); } break;
                    case "resume": if (!f.Resumed) { f.Resumed = true; f.OnResume(); } break;
                    case "pause": if (f.Resumed) { f.Resumed = false; f.OnPause(); } break;
                    case "stop": if (f.Started) { f.Started = false; f.OnStop(); } break;
                }
                f.Child?.Lifecycle(step);
            }
            if (step == "destroy")
                foreach (var f in Fragments)
                {
                    f.Child?.Lifecycle("destroy");
                    if (f.Created) { f.Created = false; f.OnDestroy(); f.OnDetach(); }
                }
        }

        // Options menu: fragments with a menu add to it, or (selected != null) handle the item.
        internal bool Menu(IMenu menu, IMenuItem selected)
        {
            foreach (var f in Fragments.Where(f => !f.Detached && f.ViewMade))
            {
                if (f.HasOptionsMenu)
                {
                    if (selected == null) f.OnCreateOptionsMenu(menu, new MenuInflater(Host));
                    else if (f.OnOptionsItemSelected(selected)) return true;
                }
                if (f.Child != null && f.Child.Menu(menu, selected)) return true;
            }
            return false;
        }
    }
}
