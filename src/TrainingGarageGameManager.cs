using System;
using UnityEngine;
using TrainingGarage;
using Object = UnityEngine.Object;

public abstract class TrainingGarageGameManager : MonoBehaviour
{
    public TraininggarageMiniGameButton tyreSign, chassisSign, lightSign, engineSign, repaintSign, manteinanceSign;
    protected TrainingGarageCar car;

    /// <summary>
    /// Spawns one sign per entry in the troubles list, so a repeated entry gives a repeated sign
    /// and an unhandled entry gives none. car must be set before this runs.
    /// </summary>
    protected void ShowTroubles()
    {
        foreach (TrainingGarage.Game game in TrainingGarageRegistry.troubles)
        {
            switch (game)
            {
                // Repaint and chassis share spotChassis, and maintenance and engine share
                // spotEngine, so two such signs can land on the same spot.
                case Game.Repaint:
                    var spawnedSign3 = Object.Instantiate(repaintSign) as TraininggarageMiniGameButton;
                    spawnedSign3.Initialize(car.spotChassis.position, Game.Repaint);
                    break;

                case Game.ChassisRepair:
                    var spawnedSign1 = Object.Instantiate(chassisSign) as TraininggarageMiniGameButton;
                    spawnedSign1.Initialize(car.spotChassis.position, Game.ChassisRepair);
                    break;

                case Game.TyreRepair:
                    var spawnedSign0 = Object.Instantiate(tyreSign) as TraininggarageMiniGameButton;
                    spawnedSign0.Initialize(car.spotTyre.position, Game.TyreRepair);
                    break;

                case Game.VehicleManteinance:
                    var spawnedSign5 = Object.Instantiate(manteinanceSign) as TraininggarageMiniGameButton;
                    spawnedSign5.Initialize(car.spotEngine.position, Game.VehicleManteinance);
                    break;

                case Game.EngineRepair:
                    var spawnedSign2 = Object.Instantiate(engineSign) as TraininggarageMiniGameButton;
                    spawnedSign2.Initialize(car.spotEngine.position, Game.EngineRepair);
                    break;

                case Game.LightRepair:
                    var spawnedSign4 = Object.Instantiate(lightSign) as TraininggarageMiniGameButton;
                    spawnedSign4.Initialize(car.spotLight.position, Game.LightRepair);
                    break;
            }
        }
    }
}
