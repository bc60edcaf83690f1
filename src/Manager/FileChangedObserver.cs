/*
 * Lists the kinds of file-change task and the callbacks each file-change receiver implements for
 * index updates and file changes.
 */
namespace IxdaLin.Manager
{
    public enum FileChangeTaskAction
    {
        AddOrUpdateFile = 0,
        AddOrUpdateFolder = 1,
        DeleteFileOrFolder = 2,
        ScanFolder = 3,
        UpdateShareAndOfflineSettings = 4,
    }

    //定義有檔案異動接收端皆需要實作的「事件處理」方法，也可以說是一個「觀察者Interface」
    public interface FileChangedObserver
    {
        void fileIndexStartUpdating();
        void fileIndexUpdated();
        void fileChanged();
        void otherFileUpdated();
    }
}
