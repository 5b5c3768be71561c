/*
 * Empties the app's local database tables, one store at a time, each reached through its static
 * GetDatabase accessor. TruncateAllDB runs every per-table method in a fixed sequence with no
 * error handling, so an exception from one store stops the sequence and leaves the later tables
 * untouched. Stores with a bulk call (truncate, EliminarAll, deleteAll) are cleared in one step.
 * The other stores are read in full and then deleted row by row.
 */
using System.Linq;
using Modelo.Alarmas;
using Modelo.Associates;
using Modelo.Conditions;
using Modelo.Connection;
using Modelo.Control_Configuration;
using Modelo.Device;
using Modelo.DeviceWifi;
using Modelo.Drawer;
using Modelo.Globals;
using Modelo.Habitaciones;
using Modelo.Ifjj;
using Modelo.Invitation;
using Modelo.Notifications;
using Modelo.Schema;
using Modelo.Servicios;
using Modelo.Usuarios;
using Modelo.Views;
using Modelo.Viviendas;
using Modelo.Ventanas;
using Modelo.Wifi;
using Modelo.WindowConnection;

namespace Bralalia.Principal.Utils
{
    /// <summary>
    /// Holds no state; an instance is only a handle for calling the per-table methods.
    /// </summary>
    public class ClearLocalDB
    {
        //CONSTRUCTOR

        public ClearLocalDB()
        {
        }

        //PUBLIC METHODS

        public void TruncateAllDB()
        {
            // The active user store is cleared first and the drawer table last; no call here
            // passes data to another, so each method can also be called on its own.
            TruncateActiveUserDB();
            TruncateAlarmaDB();
            TruncateCodeDB();
            TruncateUmbralDB();
            TruncateAssociatesDB();
            TruncateConditionsDB();
            TruncateConnectionDB();
            TruncateControlConfigDB();
            TruncateDeviceDB();
            TruncateEnvironmentDB();
            TruncateViviendaDB();
            TruncateIfjjDB();
            TruncateInvitationDB();
            TruncateNotificationDB();
            TruncateHabitacionDB();
            TruncateSchemaDB();
            TruncateServicioDB();
            TruncateUsuarioDB();
            TruncateViewsDB();
            TruncateWifiDB();
            TruncateVentanaDB();
            TruncateWindowConnectionDB();
            TruncateDrawerTableDB();
        }

        public void TruncateActiveUserDB()
        {
            ActiveUserDatabase.GetDatabase().EliminarAll();
        }
        public void TruncateAlarmaDB()
        {
            // ToList copies every row into a list before any delete, so the loop walks a fixed
            // snapshot instead of the sequence it is removing from; an empty table gives an empty
            // list and the loop does nothing.
            var alarmas = AlarmaDatabase.GetDatabase().GetAll().ToList();

            // GetDatabase is fetched again for each row rather than held in a local, so every
            // delete goes through the same accessor as the read.
            foreach (AlarmaTable a in alarmas)
                AlarmaDatabase.GetDatabase().Eliminar(a);
        }
        public void TruncateCodeDB()
        {
            var codes = CodeDatabase.GetDatabase().GetAll().ToList();

            foreach (CodeTable c in codes)
                CodeDatabase.GetDatabase().Eliminar(c);
        }
        public void TruncateUmbralDB()
        {
            var umbrales = UmbralDatabase.GetDatabase().GetAll().ToList();

            foreach (UmbralTable u in umbrales)
                UmbralDatabase.GetDatabase().Eliminar(u);
        }
        public void TruncateAssociatesDB()
        {
            AssociateDatabase.GetDatabase().truncate();
        }
        public void TruncateConditionsDB()
        {
            var conditions = ConditionsDatabase.GetDatabase().GetAll().ToList();

            foreach (ConditionTable l in conditions)
                ConditionsDatabase.GetDatabase().Eliminar(l);
        }
        public void TruncateConnectionDB()
        {
            var conns = ConnectionDatabase.GetDatabase().GetAll().ToList();

            // This store's per-row removal method is Delete rather than Eliminar; otherwise it
            // follows the same snapshot-then-loop pattern as the alarm table.
            foreach (ConnectionTable c in conns)
                ConnectionDatabase.GetDatabase().Delete(c);
        }
        public void TruncateControlConfigDB()
        {
            ControlDatabase.GetDatabase().truncate();
        }
        public void TruncateDeviceDB()
        {
            DeviceDatabase.GetDatabase().truncate();
        }
        public void TruncateEnvironmentDB()
        {
            EnvironmentDatabase.GetDatabase().EliminarAll();
        }
        public void TruncateViviendaDB()
        {
            ViviendaDatabase.GetDatabase().truncate();
        }
        public void TruncateIfjjDB()
        {
            IfjjDatabase.GetDatabase().truncate();
        }
        public void TruncateInvitationDB()
        {
            // Unlike the other row-by-row stores, the whole GetAll result goes to a single
            // Eliminar call, with no ToList copy.
            var invitations = InvitationDatabase.GetDatabase().GetAll();

            InvitationDatabase.GetDatabase().Eliminar(invitations);
        }
        public void TruncateNotificationDB()
        {
            NotificationDatabase.GetDatabase().truncate();
        }
        public void TruncateHabitacionDB()
        {
            HabitacionDatabase.GetDatabase().truncate();
        }
        public void TruncateSchemaDB()
        {
            SchemaDatabase.GetDatabase().truncate();
        }
        public void TruncateServicioDB()
        {
            // This store's bulk method is named deleteAll; it is the only store here cleared
            // through that name.
            ServicioDatabase.GetDatabase().deleteAll();
        }
        public void TruncateUsuarioDB()
        {
            UsuarioDatabase.GetDatabase().EliminarAll();
        }
        public void TruncateViewsDB()
        {
            var views = ViewsDatabase.GetDatabase().GetAll().ToList();

            foreach (ViewsTable v in views)
                ViewsDatabase.GetDatabase().Delete(v);
        }
        public void TruncateWifiDB()
        {
            var wifies = WifiDatabase.GetDatabase().GetAll().ToList();

            foreach (WifiTable w in wifies)
                WifiDatabase.GetDatabase().Eliminar(w);
        }
        public void TruncateVentanaDB()
        {
            VentanaDatabase.GetDatabase().truncate();
        }
        public void TruncateWindowConnectionDB()
        {
            WindowConnectionDatabase.GetDatabase().truncate();
        }
        public void TruncateDrawerTableDB()
        {
            // Uses the same snapshot-then-delete loop as the alarm table, applied to the drawer
            // rows; this is the last step of TruncateAllDB.
            var drawer = DrawerDatabase.GetDatabase().GetAll().ToList();

            foreach (DrawerTable d in drawer)
                DrawerDatabase.GetDatabase().Eliminar(d);
        }

    }
}
