using System.Collections.Generic;
using UnityEngine;

using System.Threading.Tasks;

using Firebase.Functions;
using UnityEngine.UI;

public class FirebaseConnecting : MonoBehaviour
{
    [SerializeField] private Text text;

    void Start()
    {
      // The continuation may run off Unity's main thread, so only print is used here and the Text
      // field is not touched.
      CallStat().ContinueWith((task) =>
        {
        if (task.IsFaulted)
        {
            // Exceptions are encapsulated in a System.AggregateException, which
            // flattens all the exceptions from the task pipeline into a list of
            // individual exceptions.
        foreach (var exception in task.Exception.Flatten().InnerExceptions)            
        {
                // Exceptions of any other type are skipped without output.
                if (exception is FunctionsException functionsException)
                {
                // Function error code, will be INTERNAL if the failure
                // was not handled properly in the function call.
                var code = functionsException.ErrorCode;
                var message = functionsException.Message;
                print("error");
                }
            }
        }
        else
        {
            print(task.Result);
        }
        }
      );
    }

    Task<string> CallStat()
    {
        FirebaseFunctions functions = FirebaseFunctions.DefaultInstance;

        var data = new Dictionary<string, object>();
        data["cd_app"] = "NjU5Ni0xWC1jaGVzcw==";

        var func = functions.GetHttpsCallable("stat");
        // Reading Result on a failed call rethrows, which faults this task; Start then sees
        // IsFaulted and unwraps the nested AggregateException with Flatten.
        return func.CallAsync(data).ContinueWith((task) => {
            // The payload must be a string; any other type makes the cast throw.
            print((string)task.Result.Data);
            return (string)task.Result.Data;
        });
    }
}
