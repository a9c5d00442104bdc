/*
 * Keeps one long-lived component that tracks push notification registration and runs iterator
 * tasks as Unity coroutines. At Awake it picks a platform implementation from the saved settings
 * and subscribes to that implementation's success and failure events, which update State and
 * RegistrationID. Register moves State to RequestingForRegister before asking the implementation
 * to register. The implementations pass this component's instance when they start their polling
 * tasks.
 */
using UnityEngine;
using LanmeTia;
using LanmeTia.PushNotification;
using Aiming.IteratorTasks;

/// <summary>
/// プッシュ通知の機能を提供する
/// </summary>
public class LanmeTiaPushNotification : MonoBehaviour, ITaskScheduler {
    public enum Status {
        RegisterCompleted,      //! デバイス登録成功
        RegisterFailed,         //! デバイス登録処理が失敗した
        NotRegistered,          //! デバイス登録処理が行われていない
        RequestingForRegister,  //! デバイス登録リクエスト中
    }
    
    private IPushNotificationImpl impl;
    
    /// <summary>
    /// These accessors forward to impl, which is set only in Init, so subscribers must attach after
    /// Awake has run.
    /// </summary>
    public event System.Action<string> OnRegisterCompleted {
        add { impl.OnRegisterCompleted += value; }
        remove { impl.OnRegisterCompleted -= value; }
    }
    public event System.Action<string> OnRegisterFailed {
        add { impl.OnRegisterFailed += value; }
        remove { impl.OnRegisterFailed -= value; }
    }
    
    /// <summary>
    /// 現在の登録IDを取得する．
    /// </summary>
    public string RegistrationID { get; private set; }
    
    /// <summary>
    /// 端末のプッシュ通知機能に対するデバイス登録を行う．
    /// </summary>
    /// <remarks>
    /// 登録の過程で、プッシュ通知受信許可の確認が行われます。
    /// </remarks>
    public void Register() {
        // Repeated calls while a request is pending are ignored; after success or failure, a new
        // call registers again. State is set first so that a failure raised synchronously, as
        // DummyPushNotificationImpl does, is not overwritten.
        if (State != Status.RequestingForRegister) {
            State = Status.RequestingForRegister;
            impl.Register();
        }
    }
    
    /// <summary>
    /// 現在のステータス
    /// </summary>
    public Status State { get; private set; }

    /// <summary>
    /// インスタンス
    /// </summary>
    public static LanmeTiaPushNotification Instance {
        get { return SingletonAutoNew<LanmeTiaPushNotification>.Instance; }
    }
    
    public static IPushNotificationImpl CreateImpl() {
        var setting = LanmeTiaSetting.Load();
        // Google uses the configured sender ID, Kindle uses ADM, and any other setting gets the
        // dummy that always fails.
        switch (setting.AndroidType) {
        case AndroidType.Google:
            return new GCM(setting.GCM_SENDER_ID);
        case AndroidType.Kindle:
            return new ADM();
        default:
            return new DummyPushNotificationImpl();            
        }
    }
    
    private void Init() {
        State = Status.NotRegistered;
        // impl must exist before the subscriptions below, since the event accessors forward to it.
        this.impl = CreateImpl();
        OnRegisterCompleted += (string reg_id) => {
            State = Status.RegisterCompleted;
            RegistrationID = reg_id;
        };
        OnRegisterFailed += (string message) => {
            State = Status.RegisterFailed;
            Debug.LogError(message);
        };
    }
        
    void Awake(){
        Init();
        DontDestroyOnLoad( this );
    }

    public void QueueTask(Task task) {

        // The task is passed directly as the coroutine's iterator.
        StartCoroutine(task);
    }
}
