/*
 * A settings asset installer that binds two instances into the Zenject container: the entity
 * manager's design settings and the entities' design settings, so each can be injected by type.
 */
using UnityEngine;
using Zenject;

[CreateAssetMenu(fileName = "DesignSettings", menuName = "Installers/DesignSettings")]
public class DesignSettings : ScriptableObjectInstaller<DesignSettings>
{
    public EntityManager.Settings.Design EntityManagerDesignSettings;
    public Entity.Settings.Design EntityDesignSettings;
    
    public override void InstallBindings()
    {
        Container.BindInstance(EntityManagerDesignSettings);
        Container.BindInstance(EntityDesignSettings);
    }
}
