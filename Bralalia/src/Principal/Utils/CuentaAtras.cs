/*
 * A countdown timer that, when it runs out, starts the activity class of the given target instance
 * from the current activity and then finishes the current one.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Bralalia.Principal.Utils
{
    public class CuentaAtras : CountDownTimer
    {
        private Activity _Actividad;
        private Activity _Lanzar;

        public CuentaAtras(long milisegundos, long cuentaAtras, Activity actividad, Activity lanzar) : base(milisegundos, cuentaAtras)
        {
            _Actividad = actividad;
            _Lanzar = lanzar;
        }

        public override void OnFinish()
        {
            _Actividad.StartActivity(_Lanzar.GetType());
            _Actividad.Finish();
        }

        /// <summary>
        /// Does no work per tick; only OnFinish acts.
        /// </summary>
        public override void OnTick(long millisUntilFinished)
        {

        }
    }
}
