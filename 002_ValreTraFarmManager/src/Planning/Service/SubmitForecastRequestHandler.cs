/*
 * Submits the forecast by wrapping the farm and date range in a SubmitGrowerForecastRequest,
 * placing that in an AddMessageRequest labelled Forecast with the current local time, and
 * executing it; nothing else is written here.
 */
using System;
using ValreTra.FarmManager.Common.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Integration.Service;
using ValreTra.FarmManager.Sync;

namespace ValreTra.FarmManager.Planning.Service
{
	public class SubmitForecastRequestHandler : DatabaseRequestHandler<SubmitForecastRequest, SubmitForecastResponse>
	{
        readonly IUserService userService;

        public SubmitForecastRequestHandler(IDatabase database, IUserService userService) : base (database)
        {
            this.userService = userService;
        }

	    public override SubmitForecastResponse Handle(SubmitForecastRequest request)
	    {
	        // The farm comes from the logged-in user, not from the request, and the time of day is
	        // dropped from both dates.
	        var message = new AddMessageRequest(new SubmitGrowerForecastRequest
	        {
	            Farm = userService.User.FarmGuid,
	            FromDate = request.FromDate.Date,
	            ToDate = request.ToDate.Date
	        },"Forecast",DateTime.Now);

	        Execute<AddMessageRequest, AddMessageResponse>(message);

           return new SubmitForecastResponse();
	    }
	}
}
