/*
 * Rebuilds the local data for one home from the server's building lists in two stages. The
 * constructor keeps only the creator and associate buildings whose home id matches. getDo then
 * empties four backup tables and writes homes, rooms, windows and schema links into them,
 * refreshing Wi-Fi device rows, window connection state and services on the way. Only after that
 * does loadEnvironment delete the home's live rows, copy every backup row across, set views and
 * run a sensor update. Id_Home is shared state read by the room, window and service writes, and
 * every method except the constructor and Dispose catches exceptions and returns false.
 */
using CyviZa.Get_Buildings;
using Modelo.Habitaciones;
using Modelo.Schema;
using Modelo.Viviendas;
using System;
using System.Collections.Generic;

namespace Core.Schema.Get
{
    public class clsSchemaGetHome : IDisposable
    {
        /// <summary>
        /// These lists hold only buildings whose home id equals Id_Home, as filtered in the
        /// constructor, so every update loop works on that single home.
        /// </summary>
        List<Creator_Buildings> Creator_Buildings = new List<Creator_Buildings>();
        List<Associates_Buildings> Associates_Buildings = new List<Associates_Buildings>();

        List<HabitacionTable> Rooms_Alarms = new List<HabitacionTable>();
        List<ViviendaTable> Homes = new List<ViviendaTable>();

        /// <summary>
        /// Target home id shared by the methods: updateRooms and loadEnvironment scope their
        /// deletes and stamp rows with it. The update loops reassign it from each building, which
        /// after the constructor filter is the same value.
        /// </summary>
        int Id_Home = 0;

        public clsSchemaGetHome(Creator_Buildings[] creator_buildings, Associates_Buildings[] associates_buildings, int id_home)
        {
            Id_Home = id_home;
            // A null array is tolerated and leaves its list empty; when both end up empty getDo
            // returns false without touching any table.
            if (creator_buildings!=null)
                foreach (Creator_Buildings creator_building in creator_buildings)
                    if (creator_building.Home.Id_Home == Id_Home) Creator_Buildings.Add(creator_building);

            if (associates_buildings != null)
                foreach (Associates_Buildings associate_building in associates_buildings)
                    if (associate_building.Home.Id_Home == Id_Home) Associates_Buildings.Add(associate_building);
            
        }
        
        /// <summary>
        /// Promotes the backup tables to the live ones, one table at a time: it deletes the live
        /// rows for Id_Home, then inserts every backup row. GetAll is not filtered by home, so this
        /// depends on getDo having truncated the backups and refilled them for this run only. An
        /// exception stops the copy partway and returns false, and tables already processed stay
        /// replaced.
        /// </summary>
        private bool loadEnvironment()
        {
            try
            {
                SchemaDatabase.GetDatabase().deleteHome(Id_Home);
                SchemaTable schema_table = new SchemaTable();
                // One SchemaTable object is reused: each backup row overwrites its fields before
                // the next Insertar call. The home, room and window loops below follow the same
                // pattern.
                foreach(Modelo.bckSchema.bckSchemaTable item_table in Modelo.bckSchema.bckSchemaDatabase.GetDatabase().GetAll())
                {
                    schema_table.Id_Home = item_table.Id_Home;
                    schema_table.Id_User = item_table.Id_User;
                    schema_table.Id_Room = item_table.Id_Room;
                    schema_table.Id_Schema = item_table.Id_Schema;
                    schema_table.Id_Window = item_table.Id_Window;
                    SchemaDatabase.GetDatabase().Insertar(schema_table);
                }

                Modelo.Viviendas.ViviendaDatabase.GetDatabase().deleteHome(Id_Home);
                ViviendaTable vivienda = new ViviendaTable();
                foreach (Modelo.bckViviendas.bckViviendaTable item_table in Modelo.bckViviendas.bckViviendaDatabase.GetDatabase().GetAll())
                {
                    vivienda.Active = item_table.Active;
                    vivienda.Description = item_table.Description;
                    vivienda.HexaToken = item_table.HexaToken;
                    vivienda.HomeKey = item_table.HomeKey;
                    vivienda.Id_Home = item_table.Id_Home;
                    vivienda.Id_User = item_table.Id_User;
                    vivienda.ImgHome = item_table.ImgHome;
                    vivienda.Name = item_table.Name;
                    vivienda.PushSensors = item_table.PushSensors;
                    Modelo.Viviendas.ViviendaDatabase.GetDatabase().Insertar(vivienda);
                    Homes.Add(vivienda);
                }

                Modelo.Habitaciones.HabitacionDatabase.GetDatabase().deleteHome(Id_Home);
                HabitacionTable room = new HabitacionTable();
                foreach (Modelo.bckHabitaciones.bckHabitacionTable item_table in Modelo.bckHabitaciones.bckHabitacionDatabase.GetDatabase().GetAll())
                {
                    room.Alarm = item_table.Alarm;
                    room.Description = item_table.Description;
                    room.Id_Home = item_table.Id_Home;
                    room.Id_User = item_table.Id_User;
                    room.Id_Room = item_table.Id_Room;
                    room.Name = item_table.Name;
                    room.SensorPush = item_table.SensorPush;
                    Modelo.Habitaciones.HabitacionDatabase.GetDatabase().Insertar(room);
                }

                Modelo.Ventanas.VentanaDatabase.GetDatabase().deleteHome(Id_Home);
                Modelo.Ventanas.VentanaTable window = new Modelo.Ventanas.VentanaTable();
                foreach (Modelo.bckVentanas.bckVentanaTable item_window in Modelo.bckVentanas.bckVentanaDatabase.GetDatabase().GetAll())
                {
                    window.Description = item_window.Description;
                    window.Id_Home = item_window.Id_Home;
                    window.Id_Window = item_window.Id_Window;
                    window.Ip = item_window.Ip;
                    window.Name = item_window.Name;
                    window.Rssi = item_window.Rssi;
                    window.SensorPush = item_window.SensorPush;
                    window.Ssid = item_window.Ssid;
                    window.Firmware = item_window.Firmware;
                    Modelo.Ventanas.VentanaDatabase.GetDatabase().Insertar(window);
                }

                Core.Schema.Views.clsViews view = new Views.clsViews();
                view.setViews();
                
                using (Core.Services.UpdateSensorHome update_sensor = new Services.UpdateSensorHome())
                {
                    // First is static, so setting it here affects every other use of
                    // UpdateSensorHome as well; it is set before update runs, and the using block
                    // disposes the updater right after.
                    Core.Services.UpdateSensorHome.First = true;
                    update_sensor.update(Id_Home);
                }
                return true;
            }
            catch
            {
                return false;

            }
        }
        
        /// <summary>
        /// Writes one backup home row per creator building, then refreshes that home's Wi-Fi
        /// devices and writes its rooms. The result reflects only exceptions thrown in this method
        /// itself: deviceWifi and updateRooms return false on failure, that value is ignored, and
        /// this method still returns true.
        /// </summary>
        private bool updateHomeCreators()
        {
            try
            {
                if (Creator_Buildings != null)
                {
                    Modelo.bckViviendas.bckViviendaTable home = new Modelo.bckViviendas.bckViviendaTable();
                    foreach (Creator_Buildings creator_building in Creator_Buildings)
                    {
                        home.Id_Home = creator_building.Home.Id_Home;
                        home.Id_User = Core.Environment.clsEnvironment.Id;
                        Id_Home = creator_building.Home.Id_Home;
                        home.Name = creator_building.Home.Name;
                        home.Description = creator_building.Home.Description;
                        home.HomeKey = creator_building.Home.HomeKey;
                        home.HexaToken = creator_building.Home.MasterKey;
                        home.PushSensors = creator_building.Home.PushSensors;
                        home.Active = false;
                        home.ImgHome = "viviendas2_5.png";
                                    
                        // No selected home (0) makes this home both selected and active; otherwise
                        // it is active only if already selected. For example, Home 0 with building
                        // home 7 sets Home to 7 and Active true, while Home 3 with building home 7
                        // leaves Active false.
                        if (Core.Environment.clsEnvironment.Home == 0)
                        {
                            Core.Environment.clsEnvironment.Home = Id_Home;
                            home.Active = true;
                        }
                        else if (Core.Environment.clsEnvironment.Home == home.Id_Home)
                        {
                            home.Active = true;
                        }
                        // The home row is inserted before its devices and rooms, and Id_Home is
                        // set again just before updateRooms because that method reads the field
                        // rather than a parameter.
                        Modelo.bckViviendas.bckViviendaDatabase.GetDatabase().Insertar(home);
                        deviceWifi(home);
                        Id_Home = creator_building.Home.Id_Home;
                        updateRooms(creator_building.Home.Rooms);
                    }
                }
                return true;
            }catch
            {
                return false;
            }
        }

        /// <summary>
        /// Follows the same flow as updateHomeCreators for associate buildings. The one difference:
        /// when no home is selected yet, it also copies this home's HomeKey and HexaToken (taken
        /// from MasterKey) into clsEnvironment.HomeToken and HexaToken, which the creator path does
        /// not.
        /// </summary>
        private bool updateHomeAssociates()
        {
            try
            {
                if (Associates_Buildings != null)
                {
                    Modelo.bckViviendas.bckViviendaTable home = new Modelo.bckViviendas.bckViviendaTable();
                    foreach (Associates_Buildings associate_building in Associates_Buildings)
                    {
                        home.Id_User = Core.Environment.clsEnvironment.Id;
                        home.Id_Home = associate_building.Home.Id_Home;
                        Id_Home = associate_building.Home.Id_Home;
                        home.Name = associate_building.Home.Name;
                        home.Description = associate_building.Home.Description;
                        home.HomeKey = associate_building.Home.HomeKey;
                        home.HexaToken = associate_building.Home.MasterKey;
                        home.PushSensors = associate_building.Home.PushSensors;
                        home.Active = false;
                        home.ImgHome = "viviendas2_5.png";
                                    
                        if (Core.Environment.clsEnvironment.Home == 0)
                        {
                            Core.Environment.clsEnvironment.Home = Id_Home;
                            Core.Environment.clsEnvironment.HomeToken = home.HomeKey;
                            Core.Environment.clsEnvironment.HexaToken = home.HexaToken;
                            home.Active = true;
                        }
                        else if (Core.Environment.clsEnvironment.Home == home.Id_Home)
                        {
                            home.Active = true;
                        }
                        Modelo.bckViviendas.bckViviendaDatabase.GetDatabase().Insertar(home);
                        deviceWifi(home);
                        Id_Home = associate_building.Home.Id_Home;
                        updateRooms(associate_building.Home.Rooms);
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
        /// Rebuilds backup rooms and windows for Id_Home and, for each window, its connection
        /// state, schema link and services. It first deletes the service rows for the home. A null
        /// Rooms array throws inside the try, so the method returns false.
        /// </summary>
        private bool updateRooms(Rooms[] Rooms)
        {
            try
            {
                Modelo.Servicios.ServicioDatabase.GetDatabase().deleteHome(Id_Home);
                Modelo.bckHabitaciones.bckHabitacionTable room = new Modelo.bckHabitaciones.bckHabitacionTable();
                foreach (Rooms item_room in Rooms)
                {
                    room.Id_User = Core.Environment.clsEnvironment.Id;
                    room.Id_Home = Id_Home;
                    room.Id_Room = item_room.Room.Id_Room;
                    room.Name = item_room.Room.Name;
                    room.Description = item_room.Room.Description;
                    room.SensorPush = item_room.Room.PushSensors;
                    // The alarm comes from the live room table before loadEnvironment replaces it,
                    // so the value already stored for this home, room and user carries over into
                    // the backup row and then back into the live table.
                    room.Alarm = Modelo.Habitaciones.HabitacionDatabase.GetDatabase().getAlarm(Id_Home, item_room.Room.Id_Room, Core.Environment.clsEnvironment.Id);
                    Modelo.bckHabitaciones.bckHabitacionDatabase.GetDatabase().Insertar(room);
                    // Each window uses a single backup row object, created per room and
                    // overwritten per window before insertion.
                    if(item_room.Room.Windows!=null)
                    {
                        Modelo.bckVentanas.bckVentanaTable window = new Modelo.bckVentanas.bckVentanaTable();
                        foreach (Windows item_window in item_room.Room.Windows)
                        {
                            window.Id_Window = item_window.Window.Id_Window;
                            window.Id_Home = Id_Home;
                            window.Ip = item_window.Window.Ip;
                            window.Name = item_window.Window.Name;
                            window.Description = item_window.Window.Description;
                            window.Rssi = item_window.Window.Rssi;
                            window.SensorPush = item_window.Window.PushSensors;
                            window.Ssid = item_window.Window.Ssid;
                            window.Firmware = item_window.Window.Firmware;
                            // Connection state is written straight to the live WindowConnection
                            // table, not a backup, so it changes even if loadEnvironment later
                            // fails.
                            windowConnection(item_window.Window.Id_Window, item_window.Window.Active, item_window.Window.Last_Connection);
                            Modelo.bckVentanas.bckVentanaDatabase.GetDatabase().Insertar(window);
                            // A schema row links window, room, home and user. It is added only
                            // when none exists for this window id, so a window listed twice keeps
                            // the room it was first seen in; Id_Schema is not set here.
                            if (!Modelo.bckSchema.bckSchemaDatabase.GetDatabase().Existe(window.Id_Window))
                            {
                                Modelo.bckSchema.bckSchemaTable schema = new Modelo.bckSchema.bckSchemaTable();
                                schema.Id_Home = Id_Home;
                                schema.Id_User = Core.Environment.clsEnvironment.Id;
                                schema.Id_Room = room.Id_Room;
                                schema.Id_Window = window.Id_Window;
                                Modelo.bckSchema.bckSchemaDatabase.GetDatabase().Insertar(schema);
                            }
                            
                            // Services for this window are inserted only when deleteWindow returns
                            // true.
                            if (Modelo.Servicios.ServicioDatabase.GetDatabase().deleteWindow(window.Id_Window))
                                updateService(item_window.Window.Services, Id_Home, item_room.Room.Id_Room, item_window.Window.Id_Window);

                        }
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
        /// Turns service id strings into service rows by looking each one up with
        /// getServiceElements; ids with no entry (null) are skipped without error. Active and
        /// Visible are stored as integers via Convert.ToInt32, for example true becomes 1. One row
        /// object is reused for every insert, and a null Services array throws and returns false.
        /// </summary>
        private bool  updateService(string[] Services, int Id_Home, int Id_Room, string Id_Window)
        {
            try
            {
                Core.Servicios.Globals.clsServicios servicios = new Servicios.Globals.clsServicios();
                Modelo.Servicios.ServicioTable service = new Modelo.Servicios.ServicioTable();
                foreach (string item_service in Services)
                {
                    // Newlines are removed and surrounding whitespace trimmed, so the same cleaned
                    // string is used both for the lookup and as Id_Service.
                    string item = item_service.Replace("\n","");
                    item = item.Replace("\n", " ");
                    item = item.Trim();

                    Core.Servicios.Globals.ServiceTable table = servicios.getServiceElements(item);
                    if (table!=null)
                    {
                        service.Id_Window = Id_Window;
                        service.Id_Service = item;
                        service.Room_Code = Id_Room;
                        service.Id_Home = Id_Home;
                        service.Img_Servicio = table.Img_Service;
                        service.Img2_Servicio = table.Img_Service2;
                        service.Nombre_Servicio = table.Name;
                        service.Activo = Convert.ToInt32(table.Active);
                        service.Visible = Convert.ToInt32(table.Visible);
                        service.Grupo = table.Group;
                        service.Element = table.Element;
                        service.Id = table.Id;
                        service.Title = table.Title;
                        service.Orden = table.Order;
                        service.GroupFragment = table.GroupFragment;
                        Modelo.Servicios.ServicioDatabase.GetDatabase().Insertar(service);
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
        /// Fetches the home's Wi-Fi device list from the remote service using clsEnvironment.Pin
        /// and replaces the local rows for that home. It returns false when no response comes back.
        /// When the response has no Wi-Fi data it returns true and leaves local rows untouched;
        /// otherwise it returns true after the rewrite.
        /// </summary>
        private bool deviceWifi(Modelo.bckViviendas.bckViviendaTable home)
        {
            try
            {
                CyviZa.Wifis.Get.clsGetWifis wifis = new CyviZa.Wifis.Get.clsGetWifis();
                CyviZa.Wifis.Get.Remote_Data remote = wifis.get(Core.Environment.clsEnvironment.Pin, home.Id_Home);
                if(remote!=null)
                {
                    if(remote.Wifi_Data!=null)
                    {
                        // Rows for the home are deleted before the loop. The exist check on
                        // Device_Id still routes a device id that is present after the delete,
                        // such as a repeat within the list, to update instead of insert.
                        Modelo.DeviceWifi.DeviceWifiDatabase.GetDatabase().delete(home.Id_Home);
                        foreach (CyviZa.Wifis.Get.Wifi_Data data in remote.Wifi_Data)
                        {
                            Modelo.DeviceWifi.DeviceWifiTable table = new Modelo.DeviceWifi.DeviceWifiTable();
                            table.Id_Home = home.Id_Home;
                            table.Device_Id = data.DeviceId;
                            table.Bssid = data.Bssid;
                            table.Ssid = data.Ssid;
                            if (!Modelo.DeviceWifi.DeviceWifiDatabase.GetDatabase().exist(table.Device_Id))
                                Modelo.DeviceWifi.DeviceWifiDatabase.GetDatabase().insert(table);
                            else
                                Modelo.DeviceWifi.DeviceWifiDatabase.GetDatabase().update(table);
                        }
                    }
                    return true;
                }
                return false;
            }catch
            {
                return false;
            }
        }

        /// <summary>
        /// Upserts a window's connection row keyed by Id_Window. Convert.ToBoolean maps Active 0 to
        /// false and any other value to true, and Local mirrors that. Date is stored as the given
        /// string, and the insert or update result is returned.
        /// </summary>
        private bool windowConnection(string Id_Window, int Active, string Date)
        {
            try
            {
                Modelo.WindowConnection.WindowConnectionTable window = new Modelo.WindowConnection.WindowConnectionTable();
                window.Id_Window = Id_Window;
                window.Active = Convert.ToBoolean(Active);
                window.Date = Date;
                window.Local = window.Active;
                if (Modelo.WindowConnection.WindowConnectionDatabase.GetDatabase().Existe(Id_Window))
                {
                    return Modelo.WindowConnection.WindowConnectionDatabase.GetDatabase().Actualizar(window);
                }
                else
                    return Modelo.WindowConnection.WindowConnectionDatabase.GetDatabase().Insertar(window);
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Returns false at once when the constructor kept no buildings. Otherwise the four backup
        /// tables are truncated first, so loadEnvironment copies only this run's rows, and then
        /// creators and associates are written. Live tables are replaced if either step returned
        /// true. For example, creators true with associates skipped still proceeds, while both
        /// false stops before any live table is touched, with the backups left truncated.
        /// </summary>
        public bool getDo()
        {
            try
            {
                if (Creator_Buildings.Count > 0 || Associates_Buildings.Count > 0)
                {
                    Modelo.bckSchema.bckSchemaDatabase.GetDatabase().truncate();
                    Modelo.bckViviendas.bckViviendaDatabase.GetDatabase().truncate();
                    Modelo.bckHabitaciones.bckHabitacionDatabase.GetDatabase().truncate();
                    Modelo.bckVentanas.bckVentanaDatabase.GetDatabase().truncate();

                    bool sc = false;
                    bool sa = false;

                    if (Creator_Buildings.Count>0)
                        sc = updateHomeCreators();
                    if (Associates_Buildings.Count>0)
                        sa = updateHomeAssociates();
              
                    if ((!sc) && (!sa))
                        return false;

                    return loadEnvironment();
                       
                }

                return false;
            }
            catch
            {
                return false;
            }
        }
        
        /// <summary>
        /// Dispose releases nothing; it only calls GC.SuppressFinalize, so wrapping the object in
        /// using has no other effect.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
