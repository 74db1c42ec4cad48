/*
 * Zenject installer that binds each core manager as a single container instance, taken from the
 * gameCore object's prefab. ISceneController is bound to SceneController, so anything asking for
 * the interface gets that component. After the bindings are declared, the GameInputController on
 * gameCore is disabled.
 */
using UnityEngine;
using Zenject;

public class PhoenixInstaller : MonoInstaller<PhoenixInstaller>
{
    public GameObject gameCore;

    public override void InstallBindings()
    {
        Container.Bind<NetworkManager>().FromPrefab( gameCore ).AsSingle();
        Container.Bind<AccountManager>().FromPrefab( gameCore ).AsSingle();
        Container.Bind<GameManager>().FromPrefab( gameCore ).AsSingle();
        Container.Bind<ISceneController>().To<SceneController>().FromPrefab(gameCore).AsSingle();
        Container.Bind<AudioController>().FromPrefab( gameCore ).AsSingle();
        Container.Bind<AdsManager>().FromPrefab( gameCore ).AsSingle();
        Container.Bind<AnalyticsManager>().FromPrefab( gameCore ).AsSingle();
        Container.Bind<GameInputController>().FromPrefab( gameCore ).AsSingle();
        Container.Bind<CaldeZa.PhoenixSDK>().FromPrefab( gameCore ).AsSingle();
        Container.Bind<SaveManager>().FromPrefab( gameCore ).AsSingle();
        Container.Bind<CloudSaveManager>().FromPrefab( gameCore ).AsSingle();
        Container.Bind<FacebookManager>().FromPrefab( gameCore ).AsSingle();
        Container.Bind<WebviewManager>().FromPrefab( gameCore ).AsSingle();
        Container.Bind<IAPManager>().FromPrefab( gameCore ).AsSingle();
        Container.Bind<PushNotificationManager>().FromPrefab( gameCore ).AsSingle();
        
        // Disable debug controller.
        gameCore.GetComponent<GameInputController>().enabled = false;
    }
}
