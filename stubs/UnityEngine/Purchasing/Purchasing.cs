// Stand-in for Unity IAP: the game names its namespace but uses nothing from it.
namespace UnityEngine.Purchasing { }
