/*
 * Provides the base for training garage managers, spawning a mini-game sign for each trouble
 * listed in TrainingGarageRegistry.troubles. Each sign is a copy of its prefab, placed at a spot
 * on the car and told which game it starts. Subclasses must set car before calling ShowTroubles,
 * since each case reads its spot transforms.
 */
using System;
using UnityEngine;
using TrainingGarage;
using Object = UnityEngine.Object;

public abstract class TrainingGarageGameManager : MonoBehaviour
{
    public TraininggarageMiniGameButton tyreSign, chassisSign, lightSign, engineSign, repaintSign, manteinanceSign;
    protected TrainingGarageCar car;

    protected void ShowTroubles()
    {
        // A trouble listed twice gets two signs; values outside these six cases get none.
        foreach (TrainingGarage.Game game in TrainingGarageRegistry.troubles)
        {
            switch (game)
            {
                // Repaint and chassis repair share the chassis spot, so their signs start at the
                // same position.
                case Game.Repaint:
                    var spawnedRepaintSign = Object.Instantiate(repaintSign) as TraininggarageMiniGameButton;
                    spawnedRepaintSign.Initialize(car.spotChassis.position, Game.Repaint);
                    break;

                case Game.ChassisRepair:
                    var spawnedChassisSign = Object.Instantiate(chassisSign) as TraininggarageMiniGameButton;
                    spawnedChassisSign.Initialize(car.spotChassis.position, Game.ChassisRepair);
                    break;

                case Game.TyreRepair:
                    var spawnedTyreSign = Object.Instantiate(tyreSign) as TraininggarageMiniGameButton;
                    spawnedTyreSign.Initialize(car.spotTyre.position, Game.TyreRepair);
                    break;

                // Maintenance and engine repair both use the engine spot.
                case Game.VehicleManteinance:
                    var spawnedManteinanceSign = Object.Instantiate(manteinanceSign) as TraininggarageMiniGameButton;
                    spawnedManteinanceSign.Initialize(car.spotEngine.position, Game.VehicleManteinance);
                    break;

                case Game.EngineRepair:
                    var spawnedEngineSign = Object.Instantiate(engineSign) as TraininggarageMiniGameButton;
                    spawnedEngineSign.Initialize(car.spotEngine.position, Game.EngineRepair);
                    break;

                case Game.LightRepair:
                    var spawnedLightSign = Object.Instantiate(lightSign) as TraininggarageMiniGameButton;
                    spawnedLightSign.Initialize(car.spotLight.position, Game.LightRepair);
                    break;
            }
        }
    }
}
