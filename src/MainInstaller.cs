/*
 * A scene installer that binds one shared WordNetBehaviour and an Entity factory, which builds
 * each entity from a new instance of the prefab in the injected EntitySettings.
 */
using UnityEngine;
using Zenject;

public class MainInstaller : MonoInstaller
{
    [Inject]
    private Entity.Settings EntitySettings;
    
    public override void InstallBindings()
    {
        InstallSingletons();
        InstallFactories();
    }

    private void InstallSingletons()
    {
        Container.Bind<WordNetBehaviour>().AsSingle();
    }

    private void InstallFactories()
    {
        Container.BindFactory<Entity, Entity.Factory>().FromComponentInNewPrefab(EntitySettings.EntityPrefab);
    }
}
