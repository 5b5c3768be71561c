/*
 * Rebuilds the local building data from the remote building lists given to the constructor. getDo
 * first truncates the backup schema, home, room and window tables. It then fills them from the
 * creator buildings and then the associate buildings, each home also refreshing its Wi-Fi devices,
 * rooms, windows, window connections and services. The shared Id_Home field carries the current
 * home from each home loop into updateRooms, so it must be set before that call. Finally
 * loadEnvironment copies each backup table into its live table, seeds default views and recounts
 * sensors per home, with every step reporting failure as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CyviZa.Get_Buildings;

using Modelo.Schema;
using Modelo.bckSchema;
using Modelo.Viviendas;
using Modelo.bckViviendas;
using Modelo.Associates;
using Modelo.Habitaciones;
using Modelo.bckHabitaciones;
using Modelo.Ventanas;
using Modelo.bckVentanas;
using Modelo.Servicios;
using Modelo.DeviceWifi;

using Core.Servicios.Globals;
using Core.Schema.Views;
using Core.Services;
using Core.Environment;

using CyviZa.Wifis.Get;
using Modelo.WindowConnection;

namespace Core.Schema.Get
{
    /// <summary>
    /// Manager of the environment Buildings
    /// </summary>
    public class clsSchemaGet : IDisposable
    {
        /// <summary>
        /// Buildings the user created, as given to the constructor. Null is allowed and makes
        /// updateHomeCreators skip its work and report success.
        /// </summary>
        Creator_Buildings[] Creator_Buildings = null;
        /// <summary>
        /// Buildings the user is associated with. Null is allowed and makes updateHomeAssociates
        /// skip its work, including the associate truncate, and report success.
        /// </summary>
        Associates_Buildings[] Associates_Buildings = null;

        List<HabitacionTable> Rooms_Alarms = new List<HabitacionTable>();
        /// <summary>
        /// Homes copied into the live home table by loadEnvironment, used at its end to run the
        /// sensor count once per home.
        /// </summary>
        List<ViviendaTable> Homes = new List<ViviendaTable>();

        /// <summary>
        /// Home being processed, set by the home loops and read by updateRooms for its service
        /// delete and for every room and window row it writes.
        /// </summary>
        int Id_Home = 0;
        
        /// <summary>
        /// Constructor whit Buildigs objects.
        /// </summary>
        /// <param name="creator_buildings">Buildings creator parameters</param>
        /// <param name="associates_buildings">Buildings associates parameters</param>
        public clsSchemaGet(Creator_Buildings[] creator_buildings, Associates_Buildings[] associates_buildings)
        {
            Creator_Buildings = creator_buildings;
            Associates_Buildings = associates_buildings;
        }

        /// <summary>
        /// Update Backup Tables with environment
        /// </summary>
        private bool loadEnvironment()
        {
            // Each live table is truncated and refilled from its backup table in turn: schema,
            // homes, rooms, windows. The backup tables are the ones the update methods just
            // rebuilt, so this must run after them.
            try
            {
                /* Charge Schema Table */
                SchemaDatabase.GetDatabase().truncate();

                SchemaTable schema = new SchemaTable();

                foreach (bckSchemaTable bckschema in bckSchemaDatabase.GetDatabase().GetAll())
                {

                    schema.Id_Home = bckschema.Id_Home;
                    schema.Id_User = bckschema.Id_User;
                    schema.Id_Room = bckschema.Id_Room;
                    schema.Id_Schema = bckschema.Id_Schema;
                    schema.Id_Window = bckschema.Id_Window;

                    SchemaDatabase.GetDatabase().Insertar(schema);
                }
                /* End Schema Data */

                /* Charge Homes Data */
                ViviendaDatabase.GetDatabase().truncate();
                foreach (bckViviendaTable bckhome in bckViviendaDatabase.GetDatabase().GetAll())
                {
                    ViviendaTable home = new ViviendaTable();

                    home.Active = bckhome.Active;
                    home.Description = bckhome.Description;
                    home.HexaToken = bckhome.HexaToken;
                    home.HomeKey = bckhome.HomeKey;
                    home.Id_Home = bckhome.Id_Home;
                    home.Id_User = bckhome.Id_User;
                    home.ImgHome = bckhome.ImgHome;
                    home.Name = bckhome.Name;
                    home.PushSensors = bckhome.PushSensors;

                    ViviendaDatabase.GetDatabase().Insertar(home);

                    // Collected here so the sensor count below runs for each copied home.
                    Homes.Add(home);

                }
                /* End Homes Data */

                /* Charge Rooms Data */
                HabitacionDatabase.GetDatabase().truncate();
                HabitacionTable room = new HabitacionTable();
                foreach (bckHabitacionTable bckroom in bckHabitacionDatabase.GetDatabase().GetAll())
                {
                    room.Alarm = bckroom.Alarm;
                    room.Description = bckroom.Description;
                    room.Id_Home = bckroom.Id_Home;
                    room.Id_User = bckroom.Id_User;
                    room.Id_Room = bckroom.Id_Room;
                    room.Name = bckroom.Name;
                    room.SensorPush = bckroom.SensorPush;

                    HabitacionDatabase.GetDatabase().Insertar(room);
                }
                /* End Rooms Data */


                /* Charge Windows Data */
                VentanaDatabase.GetDatabase().truncate();
                VentanaTable window = new VentanaTable();
                foreach (bckVentanaTable bckwindow in bckVentanaDatabase.GetDatabase().GetAll())
                {
                    window.Description = bckwindow.Description;
                    window.Id_Home = bckwindow.Id_Home;
                    window.Id_Window = bckwindow.Id_Window;
                    window.Ip = bckwindow.Ip;
                    window.Name = bckwindow.Name;
                    window.Rssi = bckwindow.Rssi;
                    window.SensorPush = bckwindow.SensorPush;
                    window.Ssid = bckwindow.Ssid;
                    window.Firmware = bckwindow.Firmware;

                    VentanaDatabase.GetDatabase().Insertar(window);

                }
                /* End Windows Data */

                /* Charge Default Views */
                clsViews views = new clsViews();

                // Seeds the default views only when the views table is empty; its result is not
                // checked.
                views.setViews();
                /* End Default Views */

                /* Load Sensor Count*/
                using (UpdateSensorHome count = new UpdateSensorHome())
                {

                    foreach (ViviendaTable home in Homes)
                    {
                        // First is a static flag on UpdateSensorHome and is set back to true
                        // before each home's update.
                        UpdateSensorHome.First = true;
                        count.update(home.Id_Home);
                    }

                }
                /* End Sensor Count */

                return true;
            }
            catch
            {
                // Rows already copied before the exception are not removed here.
                return false;
            }
        }

        /// <summary>
        /// Update Home Creator backup.
        /// </summary>
        /// <returns>Status Operation (Boolean)</returns>
        private bool updateHomeCreators()
        {
            // Returns true when Creator_Buildings is null or the loop finishes. A false result
            // from deviceWifi or updateRooms is ignored and does not stop the loop.
            try
            {
                if (Creator_Buildings != null)
                {
                    /* Charge Home Data */
                    bckViviendaTable bck_home = new bckViviendaTable();
                    foreach (CyviZa.Get_Buildings.Creator_Buildings home in Creator_Buildings)
                    {
                        /* Home Parameters */
                        bck_home.Id_Home = home.Home.Id_Home;
                        // Every backup home is stored under the current environment user's Id.
                        bck_home.Id_User = clsEnvironment.Id;
                        Id_Home = home.Home.Id_Home;
                        bck_home.Name = home.Home.Name;
                        bck_home.Description = home.Home.Description;
                        bck_home.HomeKey = home.Home.HomeKey;
                        // The remote MasterKey is stored as the home's HexaToken.
                        bck_home.HexaToken = home.Home.MasterKey;
                        bck_home.PushSensors = home.Home.PushSensors;
                        bck_home.Active = false;

                        // Every home gets the same fixed image name.
                        bck_home.ImgHome = "viviendas2_5.png";


                        //Based on loading environment
                        if (Core.Environment.clsEnvironment.Home == 0)
                        {
                            // The first home seen when no environment home is chosen becomes the
                            // environment home, with its keys. Example: with clsEnvironment.Home
                            // at 0 and creator homes 5 then 8, home 5 is chosen and stored Active,
                            // and home 8 is stored inactive because Home is then 5.
                            Core.Environment.clsEnvironment.Home = Id_Home;
                            Core.Environment.clsEnvironment.HomeToken = bck_home.HomeKey;
                            Core.Environment.clsEnvironment.HexaToken = bck_home.HexaToken;
                            bck_home.Active = true;
                        }
                        else if (Core.Environment.clsEnvironment.Home == bck_home.Id_Home)
                        {
                            // A home matching the environment home already chosen is marked
                            // active, leaving the stored tokens unchanged.
                            bck_home.Active = true;
                        }



                        bckViviendaDatabase.GetDatabase().Insertar(bck_home);

                        // Wi-Fi devices are refreshed for each home; a false result is ignored.
                        deviceWifi(bck_home);

                        Id_Home = home.Home.Id_Home;

                        // Id_Home holds this home's id, so updateRooms writes its rooms and
                        // windows under it.
                        updateRooms(home.Home.Rooms);

                    }

                }
                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Update Home Associate Backup
        /// </summary>
        /// <returns>Status Operation (Boolean)</returns>
        private bool updateHomeAssociates()
        {
            // Runs after updateHomeCreators in getDo, so an environment home chosen from the
            // creators takes precedence and associate homes can only match it.
            try
            {
                if (Associates_Buildings != null)
                {
                    /* Charge Home Data */
                    bckViviendaTable bck_home = new bckViviendaTable();

                    // Associate rows are cleared only when Associates_Buildings is not null; each
                    // associate home then adds one row for the current user.
                    AssociateDatabase.GetDatabase().truncate();   //Truncate for delete all associates
                    foreach (CyviZa.Get_Buildings.Associates_Buildings home in Associates_Buildings)
                    {
                        /* Home Parameters */
                        bck_home.Id_User = clsEnvironment.Id;
                        bck_home.Id_Home = home.Home.Id_Home;
                        Id_Home = home.Home.Id_Home;
                        bck_home.Name = home.Home.Name;
                        bck_home.Description = home.Home.Description;
                        bck_home.HomeKey = home.Home.HomeKey;
                        bck_home.HexaToken = home.Home.MasterKey;
                        bck_home.PushSensors = home.Home.PushSensors;
                        bck_home.Active = false;

                        bck_home.ImgHome = "viviendas2_5.png";


                        //Based on loading environment
                        if (Core.Environment.clsEnvironment.Home == 0)
                        {
                            // Choosing an associate home as the environment home sets only Home,
                            // leaving HomeToken and HexaToken as they were.
                            Core.Environment.clsEnvironment.Home = Id_Home;
                            bck_home.Active = true;
                        }
                        else if (Core.Environment.clsEnvironment.Home == bck_home.Id_Home)
                        {

                            bck_home.Active = true;
                        }

                        bckViviendaDatabase.GetDatabase().Insertar(bck_home);

                        AssociateTable associates = new AssociateTable();
                        associates.Id_Home = this.Id_Home;
                        associates.Id_User = clsEnvironment.Id;
                        associates.User = clsEnvironment.User;

                        AssociateDatabase.GetDatabase().Insertar(associates);

                        deviceWifi(bck_home);

                        Id_Home = home.Home.Id_Home;

                        updateRooms(home.Home.Rooms);

                    }

                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Update Rooms backup
        /// </summary>
        /// <param name="Rooms">Rooms model</param>
        /// <returns>Status Operation (Boolean)</returns>
        private bool updateRooms(CyviZa.Get_Buildings.Rooms[] Rooms)
        {
            // Needs Id_Home set by the caller. A null Rooms array throws inside the try and
            // returns false before any room is written, after the home's services were already
            // deleted.
            try
            {
                // All services of this home are removed first; they are inserted again per window
                // below.
                ServicioDatabase.GetDatabase().deleteHome(Id_Home);

                /* Charge Room Data */
                bckHabitacionTable bck_room = new bckHabitacionTable();
                foreach (CyviZa.Get_Buildings.Rooms room in Rooms)
                {
                    bck_room.Id_User = clsEnvironment.Id;
                    bck_room.Id_Home = Id_Home;
                    bck_room.Id_Room = room.Room.Id_Room;
                    bck_room.Name = room.Room.Name;
                    bck_room.Description = room.Room.Description;
                    // Alarm does not come from the remote data. It is read from the live room
                    // table for this home, room and user, which loadEnvironment truncates only
                    // later, so a room keeps its local alarm setting.
                    bck_room.Alarm = HabitacionDatabase.GetDatabase().getAlarm(Id_Home, room.Room.Id_Room, clsEnvironment.Id);
                    bck_room.SensorPush = room.Room.PushSensors;

                    bckHabitacionDatabase.GetDatabase().Insertar(bck_room);

                    // A room without windows only gets its backup room row.
                    if (room.Room.Windows != null)
                    {
                        bckVentanaTable bck_window = new bckVentanaTable();
                        foreach (CyviZa.Get_Buildings.Windows widow in room.Room.Windows)
                        {
                            /* Window Parameters */
                            bck_window.Id_Window = widow.Window.Id_Window;
                            bck_window.Id_Home = Id_Home;
                            bck_window.Ip = widow.Window.Ip;
                            bck_window.Name = widow.Window.Name;
                            bck_window.Description = widow.Window.Description;
                            bck_window.Rssi = widow.Window.Rssi;
                            bck_window.Ssid = widow.Window.Ssid;
                            bck_window.Firmware = widow.Window.Firmware;
                            bck_window.SensorPush = widow.Window.PushSensors;



                            // Connection state is upserted for each window before its backup row
                            // is inserted.
                            windowConnection(widow.Window.Id_Window, widow.Window.Active, widow.Window.Last_Connection);

                            bckVentanaDatabase.GetDatabase().Insertar(bck_window);

                            

                            //Update bckSchema Table
                            if (!bckSchemaDatabase.GetDatabase().Existe(bck_window.Id_Window))
                            {
                                bckSchemaTable bckschema = new bckSchemaTable();
                                bckschema.Id_Home = Id_Home;
                                bckschema.Id_User = clsEnvironment.Id;
                                bckschema.Id_Room = bck_room.Id_Room;
                                bckschema.Id_Window = bck_window.Id_Window;

                                bckSchemaDatabase.GetDatabase().Insertar(bckschema);
                            }

                            //Update services in dynamic table
                            if (ServicioDatabase.GetDatabase().deleteWindow(bck_window.Id_Window))
                                updateService(widow.Window.Services, Id_Home,
                                              room.Room.Id_Room, widow.Window.Id_Window);
                        }

                    }



                }
                /* End Room Data */
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Update Service backup
        /// </summary>
        /// <returns>Status Operation (Boolean)</returns>
        private bool updateService(string[] Services, int Id_Home, int Id_Room, string Id_Window)
        {
            // Each remote service string is normalized and looked up, and services for which
            // getServiceElements returns null are skipped. The first exception returns false,
            // leaving earlier services of the window inserted.
            try
            {
                clsServicios servicio = new clsServicios();
                ServicioTable local = new ServicioTable();
                foreach (string service in Services)
                {
                    // Newlines are removed and surrounding whitespace trimmed, so S3 followed by a
                    // newline and a space becomes S3, which is both the lookup key and the stored
                    // Id_Service.
                    String service1 = service.Replace("\n", "");
                    String service2 = service1.Replace("\n", " ");
                    String service3 = service2.Trim();
                    ServiceTable Element = servicio.getServiceElements(service3);
                    if (Element != null)
                    {
                        local.Id_Window = Id_Window;
                        local.Id_Service = service3;
                        local.Room_Code = Id_Room;
                        local.Id_Home = Id_Home;
                        local.Img_Servicio = Element.Img_Service;
                        local.Img2_Servicio = Element.Img_Service2;
                        local.Nombre_Servicio = Element.Name;
                        // Active and Visible are converted to integers for the local service row.
                        local.Activo = Convert.ToInt32(Element.Active);
                        local.Visible = Convert.ToInt32(Element.Visible);
                        local.Grupo = Element.Group;
                        local.Element = Element.Element;
                        local.Id = Element.Id;
                        local.Title = Element.Title;
                        local.Orden = Element.Order;
                        local.GroupFragment = Element.GroupFragment;

                        ServicioDatabase.GetDatabase().Insertar(local);

                    }


                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <param name="home">Object from BD</param>
        private bool deviceWifi(bckViviendaTable home)
        {
            // Queries the remote Wi-Fi list with the environment Pin and the home's id. A null
            // reply returns false and changes nothing; a reply with null Wifi_Data returns true
            // and keeps the existing device rows.
            try
            {
                clsGetWifis request = new clsGetWifis();

                CyviZa.Wifis.Get.Remote_Data wifis =
                        request.get(Core.Environment.clsEnvironment.Pin, home.Id_Home);

                if (wifis != null)
                {
                    if (wifis.Wifi_Data != null)
                    {
                        // Existing devices of this home are deleted before the reply is written.
                        DeviceWifiDatabase.GetDatabase().delete(home.Id_Home);

                        foreach (CyviZa.Wifis.Get.Wifi_Data wifi in wifis.Wifi_Data)
                        {
                            DeviceWifiTable current = new DeviceWifiTable();
                            current.Id_Home = home.Id_Home;
                            current.Device_Id = wifi.DeviceId;
                            current.Bssid = wifi.Bssid;
                            current.Ssid = wifi.Ssid;

                            // Rows are matched by Device_Id alone: an id still present after the
                            // home delete is updated, any other is inserted.
                            if (!DeviceWifiDatabase.GetDatabase().exist(current.Device_Id))
                                DeviceWifiDatabase.GetDatabase().insert(current);
                            else
                                DeviceWifiDatabase.GetDatabase().update(current);

                        }

                    }

                    return true;
                }
                else
                    return false;







            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Upserts the connection state of one window, keyed by Id_Window, and returns the insert
        /// or update result. Any non-zero Active becomes true and Local gets the same value, so
        /// Active 1 stores Active and Local true, and Active 0 stores both false.
        /// </summary>
        private bool windowConnection(String Id_Window, int Active, string Date)
        {
            try
            {
                WindowConnectionTable local = new WindowConnectionTable();
                local.Id_Window = Id_Window;
                local.Active = Convert.ToBoolean(Active);
                local.Date = Date;
                local.Local = local.Active;

                if (WindowConnectionDatabase.GetDatabase().Existe(Id_Window))
                {

                    return WindowConnectionDatabase.GetDatabase().Actualizar(local);
                }
                else
                    return WindowConnectionDatabase.GetDatabase().Insertar(local);
            }
            catch
            {
                return false;
            }
        }
        #region INTERFACES PUBLIC
        /// <summary>
        /// Call for update Buildings Backup.
        /// </summary>
        /// <returns>Status Operation (Boolean)</returns>
        public bool getDo()
        {
            // Only the backup tables are truncated here; the live tables are replaced later by
            // loadEnvironment.
            try
            {
                /* Truncate Tables */
                bckSchemaDatabase.GetDatabase().truncate();
                bckViviendaDatabase.GetDatabase().truncate();
                bckHabitacionDatabase.GetDatabase().truncate();
                bckVentanaDatabase.GetDatabase().truncate();

                bool status_creator = false, status_associate = false;
                /* End Truncate */

                status_creator = updateHomeCreators();
                // Associates are processed even when the creators failed.
                status_associate = updateHomeAssociates();

                // Stops only if both updates failed. If either succeeded, for example creators
                // true and associates false, the live tables are still rebuilt from whatever the
                // backup tables hold.
                if (!status_creator && !status_associate)
                    return false;

                return loadEnvironment();


            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Implementation of IDispose
        /// </summary>
        public void Dispose()
        {
            // The class holds no unmanaged resources; Dispose only suppresses finalization, which
            // lets it be used in a using block.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
