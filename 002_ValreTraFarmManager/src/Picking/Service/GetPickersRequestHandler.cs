/*
 * Returns pickers from the list cached under the key "Picker", which LoadPickers supplies from the
 * Picker table in sticker order. The list is narrowed by the request's active flags. Each returned
 * picker is then filled in with display names for its work type, language and nationality, using
 * lookup dictionaries built on every call. The full work type list is returned alongside.
 */
using ValreTra.FarmManager.Caching;
using ValreTra.FarmManager.Common;
using ValreTra.FarmManager.Configuration.Data;
using ValreTra.FarmManager.Configuration.Service;
using ValreTra.FarmManager.Infrastructure;
using ValreTra.FarmManager.Infrastructure.Data;
using ValreTra.FarmManager.Picking.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ValreTra.FarmManager.Picking.Service
{
    public class GetPickersRequestHandler : DatabaseRequestHandler<GetPickersRequest, GetPickersResponse>
    {
        private readonly ICache cache;

     
        public GetPickersRequestHandler(IDatabase database, ICache cache) : base(database)
        {
            this.cache = cache;
            ReadOnly = true;
        }

        public override GetPickersResponse Handle(GetPickersRequest request)
        {
            // Work types come through a nested request on every call, even when the picker list
            // comes from the cache.
            var workTypes = Execute<GetWorkTypesRequest, GetWorkTypesResponse>(new GetWorkTypesRequest()).WorkTypes;
            var workTypesLookup = workTypes.ToDictionary(w => w.Guid);
            // ToDictionary throws if two countries share a two-letter code.
            var nationalityLookup = Country.List.ToDictionary(c => c.TwoLetterCode);
            // Neutral cultures are keyed by their name, such as "en", so a picker's Language must
            // hold that form to get a display name.
            var languagesLookup = CultureInfo.GetCultures(CultureTypes.NeutralCultures).ToDictionary(c => c.Name);


            // Lookup writes straight into the PickerData objects it is given; it returns nothing.
            void Lookup(PickerData p)
            {
                WorkTypeData wt;

                // A null or unknown work type guid leaves WorkTypeName and WorkType as they were.
                if (p.WorkTypeGuid.HasValue)
                {
                    if (workTypesLookup.TryGetValue(p.WorkTypeGuid.Value, out wt))
                    {
                        p.WorkTypeName = wt.Name;
                        p.WorkType = wt;
                    }
                }


                CultureInfo c;
                if (!string.IsNullOrWhiteSpace(p.Language) && languagesLookup.TryGetValue(p.Language, out c))
                {
                    p.LanguageName = c.DisplayName;
                }
                else
                {
                    // For a blank or unrecognised code, the raw code is shown as the name.
                    p.LanguageName = p.Language;
                }

                Country country;
                if (!string.IsNullOrWhiteSpace(p.Nationality) && nationalityLookup.TryGetValue(p.Nationality, out country))
                {
                    p.NationalityName = country.Name;
                }
                else
                {
                    // Nationality works the same way: an unknown or blank code is shown as it
                    // stands.
                    p.NationalityName = p.Nationality;
                }
            }

            var pickers = cache.Get<List<PickerData>>("Picker", LoadPickers);

            // When ActiveOnly is set, DeactivatedOnly is ignored.
            if (request.ActiveOnly)
            {
                pickers = pickers.Where(pkr => pkr.Active).ToList();
            }
            else if(request.DeactivatedOnly.GetValueOrDefault(false))
            {
                pickers = pickers.Where(pkr => !pkr.Active).ToList();
            }
            else
            {
                // With no filter, a new list is still made, so callers that add to or remove from
                // the returned list leave the cached list unchanged.
                pickers = new List<PickerData>(pickers);
            }

            foreach (var picker in pickers)
            {
                Lookup(picker);
            }


            return new GetPickersResponse
            {
                Pickers = pickers,
                WorkTypes = workTypes
            };
        }

        private List<PickerData> LoadPickers()
        {
            // The ORDER BY sets the order every caller sees, since the filters above keep it.
            return Database.Query<PickerData>("SELECT Picker.* FROM Picker ORDER BY PKR_STICKER");
        }
    }
}
