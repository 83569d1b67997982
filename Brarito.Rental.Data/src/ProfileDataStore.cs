using System;
using System.IO;
using Brarito.Core;
using Brarito.KioskEngine.ComponentModel;
using Brarito.Rental.Model.Profile;
using Newtonsoft.Json;

namespace Brarito.Rental.Data
{
    /// <summary>
    /// The profile (the catalogue: titles, product groups and types, stores, markets ...) as one JSON document in
    /// the engine's data folder: a new profile is dropped as Profile.staged and made active by renaming it to
    /// Profile.active, as the other stores of this part do. Box art is read from the Images folder beside it.
    /// </summary>
    public class ProfileData : IProfileData
    {
        private const string StagedName = "Profile.staged";
        private const string ActiveName = "Profile.active";

        private readonly string _dataPath;

        public ProfileData()
        {
            _dataPath = ServiceLocator.Instance.GetService<IEngineApplication>().DataPath;
        }

        public bool HasStaged()
        {
            return File.Exists(Path.Combine(_dataPath, StagedName));
        }

        public void Activate()
        {
            string staged = Path.Combine(_dataPath, StagedName);
            string active = Path.Combine(_dataPath, ActiveName);
            if (!File.Exists(staged))
                return;
            if (File.Exists(active))
                File.Delete(active);
            File.Move(staged, active);
        }

        /// <summary>
        /// The active profile; an empty one when there is none or it can't be read.
        /// </summary>
        public IProfileDataInstance LoadDataInstance()
        {
            var instance = new ProfileDataInstance();
            string active = Path.Combine(_dataPath, ActiveName);
            try
            {
                if (File.Exists(active))
                    JsonConvert.PopulateObject(File.ReadAllText(active), instance);
            }
            catch (Exception e)
            {
                LogHelper.Instance.Log("ProfileData.LoadDataInstance - the active profile could not be read", e);
                instance = new ProfileDataInstance();
            }
            instance.ImagesPath = instance.ImagesPath ?? Path.Combine(_dataPath, "Images");
            return instance;
        }
    }
}
