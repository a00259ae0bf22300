/*
 * UI-facing instrument contract: Initialize and Deinitialize take no arguments, two events report
 * updates and clearing, and getters supply menu actions, categories, storage collections and
 * whether any instrument is connected.
 */
using System;
using System.Collections.Generic;
using AN.InstrumentManager.UI.InstrumentEngine.UI.Models;

namespace AN.InstrumentManager.UI.InstrumentEngine.UI
{
    public interface IInstrumentEngineUiService
    {
        event Action OnInstrumentsUpdated;
        event Action OnInstrumentsCleared;
        bool HasConnectedInstruments();
        IEnumerable<MenuAction> GetOptionMenuItems();
        IEnumerable<InstrumentCategory> GetInstrumentCategories();
        IEnumerable<StorageCollection> GetStorageItems();
        void Initialize();
        void Deinitialize();
    }
}
