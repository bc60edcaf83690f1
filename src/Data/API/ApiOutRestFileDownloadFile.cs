/*
 * Empty response type with no fields and no ApiOut base.
 */
namespace IxdaLin.Data.API
{
    public class ApiOutRestFileDownloadFile
    {
    }
}
