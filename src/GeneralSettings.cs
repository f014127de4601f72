/*
 * A settings asset that binds the general Entity settings and EntityManager settings into the
 * Zenject container for injection by type.
 */
using UnityEngine;
using Zenject;

[CreateAssetMenu(fileName = "GeneralSettings", menuName = "Installers/GeneralSettings")]
public class GeneralSettings : ScriptableObjectInstaller<GeneralSettings>
{
    public Entity.Settings EntitySettings;
    public EntityManager.Settings EntityManagerSettings;
    
    public override void InstallBindings()
    {
        Container.BindInstance(EntitySettings);
        Container.BindInstance(EntityManagerSettings);
    }
}
