/*
 * Builds SocietyContext objects: one wraps an existing Society, the others create a new
 * independent society tied to a map cell. CreateContext picks the builder by cult id;
 * "upper_egypt" gets a fixed cult and no city map. Every new society gets a fresh GUID id, a
 * population limit equal to its starting population, and a random starting relationship with the
 * player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class SocietyContextCreator {
    /// <summary>
    /// Wraps an existing Society in the default context without changing any of its fields.
    /// </summary>
    public static SocietyContext SocietyContext(Society society) {
        return new SocietyContextDefault(society);
    }

    public static SocietyContext CreateContext(string societyTemplateId, bool egyptMap, string cultId, CellContext cell, List<string> activities, int population, float minimalRelations) {

        SocietyContext society;

        // The match ignores case, so "Upper_Egypt" also takes this branch, and egyptMap is then
        // ignored. cultId must not be null, since Equals is called on it.
        if (cultId.Equals("upper_egypt", StringComparison.OrdinalIgnoreCase))
        {
            society = UpperEgyptSocietyContext(societyTemplateId, cell, activities, population, minimalRelations);
        }
        else 
        {
            society = CreateDefaultSocietyContext(societyTemplateId, egyptMap, cultId, cell, activities, population, minimalRelations);
        }

        return society;
    }

    public static SocietyContext CreateDefaultSocietyContext(string societyTemplateId, bool egyptMap, string cultId, CellContext cell, List<string> activities, int population, float minimalRelations) {
        string societyId = Guid.NewGuid().ToString();

        // The population limit starts equal to the population. CityMap is the inverse of egyptMap,
        // and the society is independent of the player.
        SocietyContext society = new SocietyContextDefault(new Society {
            Id = societyId,
            SocietyTemplateId = societyTemplateId,
            CultId = cultId,
            OriginCultId = cultId,
            Activities = activities,
            ControlType = SocietyControlType.Independent,
            Population = population,
            PopulationLimit = population,
            OriginalCellId = cell.ID,
            CityMap = !egyptMap,
            Relationships = new List<SocietyRelationship> {
                new SocietyRelationship {
                    // The starting relationship with the player is a random float between
                    // minimalRelations and 80.
                    TargetSocietyId = "player",
                    Value = UnityEngine.Random.Range(minimalRelations, 80f)
                }
            }
        });

        return society;
    }

    public static SocietyContext UpperEgyptSocietyContext(string societyTemplateId, CellContext cell, List<string> activities, int population, float minimalRelations) {
        string societyId = Guid.NewGuid().ToString();
        
        SocietyContext society = new SocietyContextDefault(new Society {
            Id = societyId,
            SocietyTemplateId = societyTemplateId,
            CultId = "upper_egypt",
            OriginCultId = "upper_egypt",
            Activities = activities,
            ControlType = SocietyControlType.Independent,
            Population = population,
            PopulationLimit = population,
            OriginalCellId = cell.ID,
            CityMap = false,
            Relationships = new List<SocietyRelationship> {
                new SocietyRelationship {
                    TargetSocietyId = "player",
                    Value = UnityEngine.Random.Range(minimalRelations, 80f)
                }
            }
        });

        return society;
    }
    
}
