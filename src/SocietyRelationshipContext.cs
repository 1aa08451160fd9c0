/*
 * Wraps one society relationship and keeps a matching SocietyRelationshipInfo band from
 * GameContext.Current.SocietyRelationships for its current value. The Level setter clamps the
 * value and picks a new band when the value leaves the current one. It then fires the band-change
 * callback, and for the "player" target it fires the level callback unless SetLevelSilent is
 * running. The band supplies the ids of the background and effect images.
 */
using System;
using System.Linq;
using UnityEngine;
using ReflectionCompare;

public class SocietyRelationshipContext : Context
{
    SocietyRelationship _relationship;
    /// <summary>
    /// Band whose range (MinValue, MaxValue] held the value the last time ChangeRelationshipInfo
    /// ran; it is only looked up again when Level leaves that range.
    /// </summary>
    SocietyRelationshipInfo _relationshipInfo;
    Action _onPlayerRelationshipChanged;
	Action<float, float> _onPlayerRelationshipLevelChanged;

    /// <summary>
    /// Set to true only for the duration of SetLevelSilent; it stops the player level callback and
    /// nothing else.
    /// </summary>
    bool _levelSilentMode = false;

	public SocietyRelationshipContext(SocietyRelationship relationship, Action onPlayerRelationshipChanged, Action<float, float> onPlayerRelationshipLevelChanged)
    {
        _relationship = relationship;
        // Runs after _relationship is assigned because the lookup reads _relationship.Value; the
        // band-change callback is not fired for this first lookup.
        ChangeRelationshipInfo();

        // Null callbacks become no-op delegates, so the Level setter can call both without null
        // checks.
        _onPlayerRelationshipChanged = onPlayerRelationshipChanged ?? (() => { });
		_onPlayerRelationshipLevelChanged = onPlayerRelationshipLevelChanged ?? ((a, b) => { });
	}

    public override Guid ModelID()
    {
        return _relationship.ModelID;
    }

    public string TargetSocietyId { get { return _relationship.TargetSocietyId; } }
    public string RelationshipId { get { return _relationshipInfo.Id; } }
    public string DependentBackgroundId { get { return _relationshipInfo.DependentBackgroundId; } }
    public string IndependentBackgroundId { get { return _relationshipInfo.IndependentBackgroundId; } }
    public string DependentEffectBackgroundId { get { return _relationshipInfo.DependentEffectBackgroundId; } }
    public string IndependentEffectBackgroundId { get { return _relationshipInfo.IndependentEffectBackgroundId; } }

    public float Level
    {
        get
        {
            return _relationship.Value;
        }
        set
        {
            float oldValue = _relationship.Value;
            // Stored values stay within 0..100; for example, assigning 130 stores 100 and
            // assigning -5 stores 0.
            _relationship.Value = Mathf.Clamp(value, 0, 100);
            // The lower bound is exclusive and the upper bound inclusive, matching the lookup.
            // With a band of (20, 50], a value of 20 counts as outside it and triggers a new
            // lookup.
            if (_relationship.Value <= _relationshipInfo.MinValue || _relationship.Value > _relationshipInfo.MaxValue)
            {
                ChangeRelationshipInfo();
                _onPlayerRelationshipChanged();
            }

			// The callback receives the old stored value and the new clamped value, so setting 130
			// from 90 reports (90, 100).
			if (TargetSocietyId == "player" && !_levelSilentMode)
			{
				_onPlayerRelationshipLevelChanged(oldValue, _relationship.Value);
			}

            NotifySubscribers();
        }
    }

    /// <summary>
    /// Band changes, the band-change callback and NotifySubscribers still run; only the player
    /// level callback is skipped.
    /// </summary>
    public void SetLevelSilent(float value)
    {
        _levelSilentMode = true;
        Level = value;
        _levelSilentMode = false;
    }

    private void ChangeRelationshipInfo()
    {
        // Takes the first band, in dictionary enumeration order, whose (MinValue, MaxValue] range
        // contains the current value.
        _relationshipInfo = GameContext.Current.SocietyRelationships.Values.FirstOrDefault(x =>
            _relationship.Value > x.MinValue && _relationship.Value <= x.MaxValue);
        // When no band matches, the error is logged and the first band is used, so
        // _relationshipInfo is never left null; First throws if the dictionary is empty.
        if(_relationshipInfo == null)
        {
            Debug.LogError("NRE _relationshipInfo: " + _relationship.Value);
            _relationshipInfo = GameContext.Current.SocietyRelationships.Values.First();
        }
    }
}
