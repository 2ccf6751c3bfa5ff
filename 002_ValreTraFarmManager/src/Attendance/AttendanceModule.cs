/*
 * Adds an attendance area to the home screen. Initialize registers the attendance database schema
 * with the container. GetChildActions builds the home-screen actions once, adding each one only if
 * the permissions service allows it. Visible and HasChildItems both read the action list this
 * produces, and each action moves the app to a named route through Navigator.
 */
using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Attendance.Data;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Common.Modularity;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Shell;
using ValreTra.FarmManager.UI;

namespace ValreTra.FarmManager.Attendance
{
    internal class AttendanceModule : Module, IHomeScreenModule
    {
        /// <summary>
        /// Cache of the permitted home-screen actions. It is filled on the first call to
        /// GetChildActions that finds it empty and is reused after that.
        /// </summary>
        readonly List<IHomeAction> actions = new List<IHomeAction>();

        public override void Initialize()
        {
            // Registered as transient under the schema type's full name, so this registration can
            // be told apart from other IDbSchema registrations.
            Container.Current.Register<IDbSchema, AttendanceSchema>(Lifestyle.Transient, typeof(AttendanceSchema).ToString());
        }

        public override void Start()
        {
            
        }

        public string Name
        {
            get { return Locale.Current.GetText("ATTENDANCE"); }
        }

        public string Description
        {
            // Returns the same localized text as Name.
            get { return Name; }
        }

        public bool Visible
        {
            get
            {
                // Calls GetChildActions, so reading Visible also builds and caches the action
                // list.
                return GetChildActions().Count > 0;
            }
        }

        public event Action Updated;

        public bool HasChildItems
        {
            get
            {
                // Reads the cached list without building it, so this is false until
                // GetChildActions or Visible has run at least once.
                return actions.Count > 0;
            }
        }

        public List<IHomeAction> GetChildActions()
        {
            // The list is built only while it is empty. If no permission passes, it stays empty
            // and the checks run again on the next call.
            if (actions.Count == 0)
            {
                IPermissionsService permissionsService = ServiceLocator.Current.GetInstance<IPermissionsService>();
                
                // IsAllowed gets the FullAccess result as its second argument, and that FullAccess
                // check itself gets true. Each action repeats this pattern.
                if (permissionsService.IsAllowed("Picking/Attendance/Start", permissionsService.IsAllowed("FullAccess", true)))
                {
                    actions.Add(new ChildHomeAction(Locale.Current.GetText("ATTENDANCE"), Locale.Current.GetText("ATTENDANCE_DESCRIPTION"), a =>
                    {
                        ShowAttendance();
                    }));    
                }

                if (permissionsService.IsAllowed("Attendance/Timesheet/Start", permissionsService.IsAllowed("FullAccess", true)))
                {
                    actions.Add(new ChildHomeAction(Locale.Current.GetText("TIMESHEET"), Locale.Current.GetText("TIMESHEET_DESCRIPTION"), a =>
                    {
                        ShowTimesheet();
                    }));   
                }
            }

            return actions;
        }

        static void ShowAttendance()
        {
            Navigator.Go("Attendance/Attendance/Start");
        }

        static void ShowHours()
        {
            Navigator.Go("Attendance/Hours/Start");
        }

        static void ShowTimesheet()
        {
            Navigator.Go("Attendance/Timesheet/Start");
        }
    }
}
