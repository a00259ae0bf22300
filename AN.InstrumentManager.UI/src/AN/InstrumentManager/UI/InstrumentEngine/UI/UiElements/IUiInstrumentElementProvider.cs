/*
 * Contract for one source of UI elements: an int listing priority plus menu actions, instrument
 * categories and storage tree collections.
 */
using AN.InstrumentManager.UI.InstrumentEngine.UI.Models;
using System.Collections.Generic;

namespace AN.InstrumentManager.UI.InstrumentEngine.UI.UiElements
{
    public interface IUiInstrumentElementProvider
    {
        int GetListingPriority();
        IEnumerable<MenuAction> GetOptionMenuItems();
        IEnumerable<InstrumentCategory> GetInstrumentCategories();
        IEnumerable<StorageCollection> GetStorageTreeItems();
    }
}
