/*
 * Loads the dynamic configuration model and publishes it through AppService.DynamicConfig. The
 * constructor first seeds that property from an embedded JSON with Version 0, so a model exists
 * before any load. Load then asks the REST service for the config and passes the last stored
 * version. A returned model is written to the properties store and to the cache, while a null
 * result falls back to the cached copy. The cache uses the key "DynamicConfig" through
 * CacheManager, and the version is kept in the "DynamicConfigVersion" property.
 */
using Acr.UserDialogs;
using JallaVio.Model.REST.DynamicContent;
using JallaVio.Services.Interfaces;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using EvteFen.Services;
using EvteFen.Services.Interfaces;

namespace JallaVio.Services
{
    public class DynamicConfigService : IDynamicConfigService
    {
        private readonly JallaVio.Interfaces.IDatabase databaseService;
        private readonly IPropertiesService propertiesService;
        private readonly ILocalStorageService localStorageService;
        private readonly JallaVio.Interfaces.IRESTService restService;
        protected readonly Helper.CacheManager CacheManager;

        public string JsonStr { get; set; }
        public bool IsLoaded { get; set; }

        public DynamicConfigService(JallaVio.Interfaces.IDatabase database, IPropertiesService propertiesService,
            ILocalStorageService localStorageService, JallaVio.Interfaces.IRESTService restService)
        {
            databaseService = database;
            this.propertiesService = propertiesService;
            this.localStorageService = localStorageService;
            this.restService = restService;

            CacheManager = new Helper.CacheManager(database);

            JsonStr = @"
{
    ""Version"": 0
  }  
".Replace("'", "\"");

            Convert();
        }

        /// <summary>
        /// Returns early without a request when the REST config asks for the local config or a load
        /// has already run. IsLoaded is set after the attempt whatever LoadRemoteOrLocal returns,
        /// so a later call does not try again, and the method itself always returns true.
        /// </summary>
        public async Task<bool> Load()
        {
            if (AppService.RestConfig.ReadLocalDynamicConfig || IsLoaded)
            {
                return true;
            }

            await LoadRemoteOrLocal();

            IsLoaded = true;

            return true;
        }

        /// <summary>
        /// Compares a "DynamicConfig.json" file from local storage with the cached model. If there
        /// is no cache, or the file's Version is higher (for example 5 against 3), the file's model
        /// becomes current and "5" is stored as the version. Otherwise the cached model is used.
        /// Any exception is logged and the method returns false.
        /// </summary>
        private async Task<bool> LoadLocalStorage()
        {
            try
            {
                string Json = localStorageService.Load("DynamicConfig.json");

                DynamicConfigModel dynamicConfigModel =
                    JsonConvert.DeserializeObject<DynamicConfigModel>(Json);

                DynamicConfigModel dynamicConfigLocal = await LoadLocal();

                if (dynamicConfigLocal == null
                    || dynamicConfigModel.Version > dynamicConfigLocal.Version)
                {
                    propertiesService.SetProperty("DynamicConfigVersion", dynamicConfigModel.Version.ToString());
                    await propertiesService.Save();

                    await SaveLocal(dynamicConfigModel);

                    AppService.DynamicConfig = dynamicConfigModel;
                }
                else
                {
                    AppService.DynamicConfig = dynamicConfigLocal;
                }

                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Error: " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// A missing or blank stored version is sent as "0". The stored version is updated only
        /// after the server returns a model, and that model is cached before it is published. On
        /// any exception a translated alert is shown and the method returns false, leaving
        /// AppService.DynamicConfig unchanged.
        /// </summary>
        private async Task<bool> LoadRemoteOrLocal()
        {
            try
            {
                string version = propertiesService.GetProperty("DynamicConfigVersion");
                if (string.IsNullOrWhiteSpace(version))
                {
                    version = "0";
                }

                var result = await restService.GetDynamicConfig(version);

                if (result != null)
                {
                    propertiesService.SetProperty("DynamicConfigVersion", result.Version.ToString());
                    await propertiesService.Save();

                    await SaveLocal(result); //result serializen
                    AppService.DynamicConfig = result;

                }
                else
                {
                    AppService.DynamicConfig = await LoadLocal();
                }

                return true;
            }
            catch (Exception e)
            {
                await UserDialogs.Instance.AlertAsync(TranslationTables.Translate("ConfigLoading"), "Info");
                System.Console.WriteLine("error: {0}", e.Message);
                return false;
            }
        }

        private async Task<DynamicConfigModel> LoadLocal()
        {
            try
            {
                // Ignores nulls and unknown JSON members, so a cached copy with extra or empty
                // fields still deserializes. On failure an alert is shown and null is returned.
                var settings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore,
                    MissingMemberHandling = MissingMemberHandling.Ignore
                };
                var dynamicConfigModel = JsonConvert.DeserializeObject<DynamicConfigModel>(CacheManager.ReadFromCache("DynamicConfig"), settings);

                return dynamicConfigModel;
            }
            catch (Exception e)
            {
                await UserDialogs.Instance.AlertAsync(TranslationTables.Translate("ConfigLoading"), "Info");
                System.Console.WriteLine(e);
                return null;
            }
        }

        private async Task<bool> SaveLocal(DynamicConfigModel dynamicConfigModel)
        {
            try
            {
                CacheManager.SaveToCache("DynamicConfig", JsonConvert.SerializeObject(dynamicConfigModel));
                return true;
            }
            catch (Exception e)
            {
                await UserDialogs.Instance.AlertAsync(TranslationTables.Translate("ConfigSaving"), "Info");
                System.Console.WriteLine(e);
                return false;
            }
        }

        private void Convert()
        {
            AppService.DynamicConfig = JsonConvert.DeserializeObject<DynamicConfigModel>(JsonStr);
        }
    }
}
