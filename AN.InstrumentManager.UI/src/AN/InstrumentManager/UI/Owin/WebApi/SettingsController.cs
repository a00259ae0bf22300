/*
 * Reads and partially updates application settings at api/settings. GET builds a SettingsApiModel
 * from the app settings and the store fetched from the store manager. PATCH builds the same model
 * as a JObject and merges the incoming JSON into a copy. If the copy differs from the original, it
 * applies the result to the settings, saves them, and starts a driver reload.
 */
using AN.InstrumentManager.UI.InstrumentEngine.Api;
using AN.InstrumentManager.UI.Owin.Settings;
using AN.InstrumentManager.UI.Stores;
using Newtonsoft.Json.Linq;
using System;
using System.Threading.Tasks;
using System.Web.Http;

namespace AN.InstrumentManager.UI.Owin.WebApi
{
    /// <summary>
    /// A class-level Route, so both actions share api/settings and are told apart by HTTP verb.
    /// </summary>
    [System.Web.Http.Route("api/settings")]
    public class SettingsController : ApiController
    {
        private readonly IStoreManager _storeManager;
        private readonly IInstrumentEngineApiService _instrumentEngineApiService;
        private readonly Properties.Settings _settings;

        internal SettingsController(Properties.Settings settings, IStoreManager storeManager, IInstrumentEngineApiService instrumentEngineApiService)
        {
            _storeManager = storeManager;
            _instrumentEngineApiService = instrumentEngineApiService;
            _settings = settings;
        }

        [HttpGet]
        public async Task<IHttpActionResult> GetSettings()
        {
            var settings = Properties.Settings.Default;
            var store = await _storeManager.GetStoreAsync();
            return Ok(SettingsMapper.ToSettingsApiModel(settings, store));
        }

        /// <summary>
        /// Update settings form.
        /// </summary>
        /// <param name="patch">Json containing settings model fields.</param>
        /// <returns></returns>
        [HttpPatch]
        public async Task<IHttpActionResult> PatchSettings([FromBody] JObject patch)
        {
            var settingsModel = JObject.FromObject(SettingsMapper.ToSettingsApiModel(_settings, await _storeManager.GetStoreAsync()));

            // The clone keeps the unmerged model intact for the change comparison below.
            var result =  (JObject)settingsModel.DeepClone();
            // Arrays are replaced whole rather than merged by index. Property names match
            // case-insensitively, so "Foo" updates foo. An explicit null in the patch overwrites
            // the current value.
            result.Merge(patch, new JsonMergeSettings{
                MergeArrayHandling = MergeArrayHandling.Replace,
                PropertyNameComparison = StringComparison.InvariantCultureIgnoreCase,
                MergeNullValueHandling = MergeNullValueHandling.Merge
            });

            // A patch that changes nothing returns 200 without saving or reloading drivers.
            if(JToken.DeepEquals(result, settingsModel))
            {
                return Ok();
            }

            // The merged JSON is turned back into the API model, applied to the settings object
            // and saved before drivers are reloaded.
            var value = result.ToObject<SettingsApiModel>();
            SettingsMapper.ApplySettingsApiModel(_settings, value);
            _settings.Save();

            // The reload is not awaited, so the response returns at once and the request never
            // sees a reload failure.
            _ = Task.Run(() =>
            {
                _instrumentEngineApiService.ReloadDrivers();
            });
                    
            return Ok();
        }
    }
}
