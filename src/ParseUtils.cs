using System.Threading.Tasks;
using UnityEngine;

public static class ParseUtils
{
    /// <summary>
    /// True only when the task neither faulted nor was canceled, and the timeout, if given, has not
    /// passed. Only the first inner exception is logged.
    /// </summary>
    public static bool CheckTaskSuccess(string functionName, Task task, Timeout timeout = null)
    {
        if (task.IsFaulted)
        {
            Debug.LogWarningFormat("{0} Error {1}", functionName, task.Exception.InnerExceptions[0].Message);
        }
        else if (task.IsCanceled)
        {
            Debug.LogWarningFormat("{0} Canceled", functionName);
        }
        else if (timeout != null && timeout.HasReached)
        {
            Debug.LogWarningFormat("{0} Timeout", functionName);
        }
        else
        {
            return true;
        }
        return false;
    }
}
