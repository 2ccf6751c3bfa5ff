using System;
using System.Collections.Generic;
using ValreTra.FarmManager.Infrastructure.ServiceLayer;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Stock.Data;
using ValreTra.FarmManager.Packaging.Data;
using ValreTra.FarmManager.Common.Service;

namespace ValreTra.FarmManager.Packaging.Service
{
	/// <summary>
	/// All the hire records for a contact 
	/// </summary>
	public class GetPackagingHireRecordsRequest : Request
	{
		/// <summary>
		/// Gets or sets the contact.
		/// </summary>
		/// <value>The contact.</value>
		public ContactData Contact
		{
			get;
			set;
		}

        /// <summary>
        /// Gets or sets the date.
        /// </summary>
        /// <value>From the date.</value>
        public DateTime FromDate
        {
            get;
            set;
        }

        /// <summary>
		/// Gets or sets the date.
		/// </summary>
		/// <value>To the date.</value>
        public DateTime ToDate
		{
			get;
			set;
		}
	}

	/// <summary>
	/// All the hire records for a contact
	/// </summary>
	public class GetPackagingHireRecordsResponse : Response
	{
        /// <summary>
        /// Gets or sets the records.
        /// </summary>
        /// <value>The records.</value>
        public List<PackagingHireData> Records
        {
            get;
            set;
        }
    }

    public class GetPackagingHireRecordsRequestHandler : DatabaseRequestHandler<GetPackagingHireRecordsRequest, GetPackagingHireRecordsResponse>
    {
        private readonly IUserService userService;

        public GetPackagingHireRecordsRequestHandler(IDatabase database, IUserService userService)
            : base(database)
        {
            this.userService = userService;
            ReadOnly = true;
        }

        /// <summary>
        /// Only records for the current user's farm are returned, limited to the contact and an
        /// inclusive date range by day.
        /// </summary>
        public override GetPackagingHireRecordsResponse Handle(GetPackagingHireRecordsRequest request)
        {
            // Records are grouped by packaging, newest first within each group; request.Contact
            // must not be null or the Guid read throws.
            var records = Database.Query<PackagingHireData>("SELECT * FROM PackagingHire where PAH_FRM_GUID=? and PAH_DATE>=? AND PAH_DATE<=? and PAH_CON_GUID=? order by pah_pak_guid, pah_date desc ", userService.User.FarmGuid, request.FromDate.Date, request.ToDate.Date, request.Contact.Guid);
            return new GetPackagingHireRecordsResponse()
			{
                Records = records
            };
        }
    }
}
