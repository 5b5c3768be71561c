using AndroidX.Fragment.App;
using Modelo.Ventanas;

namespace Bralalia.Ventanas.Utils
{
    /// <summary>
    /// Tabs of the window edit screen: the general data of the window.
    /// </summary>
    public class VentanasEditarTabsPagerAdapter : FragmentPagerAdapter
    {
        private VentanasAdaptadorRecycler adaptador;
        private VentanaTable ventana;

        public VentanasEditarTabsPagerAdapter(FragmentManager fm, VentanasAdaptadorRecycler adaptador, VentanaTable ventana) : base(fm)
        {
            this.adaptador = adaptador;
            this.ventana = ventana;
        }

        public override int Count
        {
            get { return 1; }
        }

        public override Fragment GetItem(int position)
        {
            return new VentanasFragmentEditar(adaptador, ventana);
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(ventana.Name);
        }
    }
}
