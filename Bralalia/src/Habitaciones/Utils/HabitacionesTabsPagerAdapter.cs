/*
 * Feeds a tab pager with one page per home in the given list: each page is a new rooms list for
 * that home's Id_Home, titled with the home's Name.
 */
using Modelo.Viviendas;
using Bralalia.Habitaciones;

using System;
using System.Collections.Generic;

namespace Bralalia.Habitaciones.Utils
{
	using System;
	
	using AndroidX.Fragment.App;

    using System.Collections.Generic;
    using Modelo.Viviendas;

    [Android.App.Activity(Label = "AdapterTabsPager")]
	public class HabitacionesTabsPagerAdapter : FragmentPagerAdapter
	{
		int PAGE_COUNT;

        private List<ViviendaTable> lista_viviendas;
        public HabitacionesTabsPagerAdapter(FragmentManager fm, List<ViviendaTable> lista_viviendas) : base(fm)
		{
            this.lista_viviendas = lista_viviendas;
            // The count is read once here, so later changes to the list do not change Count.
            PAGE_COUNT = lista_viviendas.Count;
		}

		public override int Count 
		{
			get
			{
				return PAGE_COUNT;	
			} 
		}

		public override Fragment GetItem(int position)
        {
            // A new fragment is built on each call; position indexes the home list directly.
            return new HabitacionesFragmentRecycler(lista_viviendas[position].Id_Home);
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(lista_viviendas[position].Name);
        }
	}
}
