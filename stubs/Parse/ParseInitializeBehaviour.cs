// Stand-in for the Parse Unity SDK's set-up component; ParseServerInitializer fills its keys.
using UnityEngine;

namespace Parse
{
	public class ParseInitializeBehaviour : MonoBehaviour
	{
		public string applicationID;
		public string dotnetKey;
	}
}
