/*
 * Creates the SQLite database during Initialize from every registered IDbSchema. It collects class
 * maps from all schemas, configures the database with a path, a password, converters and those
 * maps, registers it as IDatabase, then has a SchemaBuilder apply each schema. Perform only
 * advances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValreTra.FarmManager.Device;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Security.Cryptography;
using MD = ValreTra.FarmManager.Shell.Data;
using Old = ValreTra.FarmManager.Configuration.Data;
using OM = ValreTra.FarmManager.Infrastructure.ObjectMapper;

namespace ValreTra.FarmManager.Startup
{
    public class InitializeDatabaseStep : ProcedureStepBase
    {
        public override void Initialize()
        {
            //initialize the database
            var schemas = ServiceLocator.Current.GetAllInstances<IDbSchema>();

            LogManager.Get(GetType()).Info("Schemas count = {0}", schemas.Count());
            
            var maps = new List<IClassMap>();
            foreach (var schema in schemas)
                maps.AddRange(schema.GetClassMaps());

            // The file is fm.db inside the application's data folder, joined to the folder path
            // with a backslash.
            var db = Database.Configure<SQLiteDatabase>()
                .Named($"{ApplicationFolders.Get(AppFolder.Data)}\\fm.db")
                .WithPassword(GetPassword()).WithConverters(Converters
                    .Use<EnumToStringConverter>()
                    .Use<BoolToStringConverter>()
                    .Use<GuidToStringConverter>()
                ).WithMappings(Mappings.Use(maps)).Build();


            // Registered before the schemas are built, so anything resolving IDatabase from here
            // on gets this same instance.
            Container.Current.RegisterInstance<IDatabase>(db);

            var builder = new SchemaBuilder(db);
            foreach (var schema in schemas)
                builder.Build(schema);
        }

        /// <summary>
        /// Hashes the device ID and the current user's user name, joined by a semicolon, so the
        /// password differs when either value differs. IDeviceInfo and an IUserService with a
        /// non-null User must be resolvable when this runs.
        /// </summary>
        public static string GetPassword()
        {
            var device = ServiceLocator.Current.GetInstance<IDeviceInfo>();
            var user = ServiceLocator.Current.GetInstance<IUserService>();
            return SHA256.ComputeHash($"{device.ID};{user.User.Credentials.UserName}");
        }

        public override void Perform(IProcedure procedure, StepDirection stepDirection)
        {
            procedure.Next();
        }

    }
}
