/*
 * A control settings installer asset whose InstallBindings adds no bindings to the container.
 */
using UnityEngine;
using Zenject;

[CreateAssetMenu(fileName = "ControlSettings", menuName = "Installers/ControlSettings")]
public class ControlSettings : ScriptableObjectInstaller<ControlSettings>
{
    public override void InstallBindings()
    {
    }
}
