// Stand-in for the Xsolla payment SDK types the game names: an error record and the pay station's controller.
using UnityEngine;

namespace Xsolla
{
    public class XsollaError
    {
        public string elementName;
        public int errorCode;
        public string errorMessage;
    }

    public class XsollaPaystationController : MonoBehaviour
    {
    }
}
