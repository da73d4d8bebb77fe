/*
 * Supplies one shared equality comparer for GameObject keys and one for each of fourteen other key
 * types, for use by hash-based collections such as Dictionary or HashSet. Each nested class
 * creates its single instance lazily on the first Instance call and returns that same object
 * afterward. A static property declared right after each class forwards to that Instance call. The
 * GameObject comparer equates and hashes by Unity instance ID. Every other comparer uses == for
 * equality and the value cast to int as its hash, so values that compare equal always hash alike.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds no state of its own; it only groups the nested comparers, and callers reach each one
/// through the static property declared after its class.
/// </summary>
public class GHComparers
{
    // Note: You'll want to write your own comparers if you are using gameobjects as a key and want a consistent order
    // AKA deterministic (unity gameobjects hash code varies by instance, so that instance1is less than instance2 one frame, but the other frame thee relation is swapped)
    public class GameObjectComparer_Impl : IEqualityComparer<GameObject>
    {
        /// <summary>
        /// Stays null until the first Instance call; after that it holds the one comparer that
        /// every caller of Instance and GameObjectComparer receives.
        /// </summary>
        static GameObjectComparer_Impl _instance = null;
        /// <summary>
        /// Builds the comparer on first use, so no comparer object exists until some caller asks
        /// for one.
        /// </summary>
        public static GameObjectComparer_Impl Instance() 
        {
            if (_instance == null) 
            { 
                _instance = new GameObjectComparer_Impl(); 
            }
            // Every call after the first returns this same object, so collections built at
            // different times share one comparer.
            return _instance;
        }

        /// <summary>
        /// Two GameObjects count as equal when their instance IDs match, so two references to the
        /// same object are equal; x and y are dereferenced directly, so a null reference for either
        /// throws instead of comparing.
        /// </summary>
        public bool Equals(GameObject x, GameObject y)
        {
            return (x.GetInstanceID() == y.GetInstanceID());
        }

        /// <summary>
        /// Returns the instance ID itself as the hash, which keeps equal objects hashing alike
        /// because Equals compares the same ID.
        /// </summary>
        public int GetHashCode(GameObject obj)
        {
            return obj.GetInstanceID();
        }
    } public static GameObjectComparer_Impl   GameObjectComparer { get { return GameObjectComparer_Impl.Instance(); } }

    /// <summary>
    /// Same lazy single-instance pattern as the GameObject comparer, applied to CheaterState keys;
    /// the comparers below repeat it for their own types.
    /// </summary>
    public class CheaterStateComparer_Impl : IEqualityComparer<CheaterState>
    {
        static CheaterStateComparer_Impl _instance = null;
        public static CheaterStateComparer_Impl Instance()
        {
            if (_instance == null)
            {
                // Created only here, on the first request, and reused through CheaterStateComparer
                // from then on.
                _instance = new CheaterStateComparer_Impl();
            }
            return _instance;
        }

        /// <summary>
        /// Plain value comparison through ==, with no reference or null handling, since the
        /// arguments are compared as they are.
        /// </summary>
        public bool Equals(CheaterState x, CheaterState y)
        {
            return x == y;
        }

        /// <summary>
        /// The hash is the value cast to int, so a value whose int form is 3 hashes to 3, and
        /// values with different int forms never share a hash.
        /// </summary>
        public int GetHashCode(CheaterState obj)
        {
            return (int)obj;
        }
    } public static CheaterStateComparer_Impl CheaterStateComparer { get { return CheaterStateComparer_Impl.Instance(); } }

    /// <summary>
    /// Comparer for ResourceType keys; its Equals and GetHashCode follow the same == and int-cast
    /// scheme as CheaterStateComparer_Impl.
    /// </summary>
    public class ResourceTypeComparer_Impl : IEqualityComparer<ResourceType>
    {
        static ResourceTypeComparer_Impl _instance = null;
        public static ResourceTypeComparer_Impl Instance()
        {
            if (_instance == null)
            {
                _instance = new ResourceTypeComparer_Impl();
            }
            return _instance;
        }

        public bool Equals(ResourceType x, ResourceType y)
        {
            return x == y;
        }

        public int GetHashCode(ResourceType obj)
        {
            // Hashing by the int cast keeps hashing consistent with ==, since values that compare
            // equal convert to the same int.
            return (int)obj;
        }
    } public static ResourceTypeComparer_Impl ResourceTypeComparer { get { return ResourceTypeComparer_Impl.Instance(); } }

    /// <summary>
    /// Comparer for PurchaseType keys, built lazily like the others and reached through the
    /// PurchaseTypeComparer property.
    /// </summary>
    public class PurchaseTypeComparer_Impl : IEqualityComparer<PurchaseType>
    {
        static PurchaseTypeComparer_Impl _instance = null;
        public static PurchaseTypeComparer_Impl Instance()
        {
            if (_instance == null)
            {
                _instance = new PurchaseTypeComparer_Impl();
            }
            return _instance;
        }

        public bool Equals(PurchaseType x, PurchaseType y)
        {
            return x == y;
        }

        public int GetHashCode(PurchaseType obj)
        {
            return (int)obj;
        }
    } public static PurchaseTypeComparer_Impl PurchaseTypeComparer { get { return PurchaseTypeComparer_Impl.Instance(); } }

    /// <summary>
    /// Comparer for DeviceType keys; its instance field stays null until DeviceTypeComparer or
    /// Instance is first read.
    /// </summary>
    public class DeviceTypeComparer_Impl : IEqualityComparer<DeviceType>
    {
        static DeviceTypeComparer_Impl _instance = null;
        public static DeviceTypeComparer_Impl Instance()
        {
            if (_instance == null)
            {
                _instance = new DeviceTypeComparer_Impl();
            }
            return _instance;
        }

        public bool Equals(DeviceType x, DeviceType y)
        {
            return x == y;
        }

        public int GetHashCode(DeviceType obj)
        {
            return (int)obj;
        }
    } public static DeviceTypeComparer_Impl DeviceTypeComparer { get { return DeviceTypeComparer_Impl.Instance(); } }

    /// <summary>
    /// Comparer for SkillID keys, equal when == holds and hashed by the int value, so a Dictionary
    /// keyed by SkillID places each entry by that number.
    /// </summary>
    public class SkillIDComparer_Impl : IEqualityComparer<SkillID>
    {
        static SkillIDComparer_Impl _instance = null;
        public static SkillIDComparer_Impl Instance()
        {
            if (_instance == null)
            {
                _instance = new SkillIDComparer_Impl();
            }
            return _instance;
        }

        public bool Equals(SkillID x, SkillID y)
        {
            return x == y;
        }

        public int GetHashCode(SkillID obj)
        {
            return (int)obj;
        }
    } public static SkillIDComparer_Impl SkillIDComparer { get { return SkillIDComparer_Impl.Instance(); } }

    /// <summary>
    /// Comparer for BusinessID keys, using the same == equality and int-cast hash.
    /// </summary>
    public class BusinessIDComparer_Impl : IEqualityComparer<BusinessID>
    {
        static BusinessIDComparer_Impl _instance = null;
        public static BusinessIDComparer_Impl Instance()
        {
            if (_instance == null)
            {
                _instance = new BusinessIDComparer_Impl();
            }
            return _instance;
        }

        public bool Equals(BusinessID x, BusinessID y)
        {
            return x == y;
        }

        public int GetHashCode(BusinessID obj)
        {
            return (int)obj;
        }
    } public static BusinessIDComparer_Impl BusinessIDComparer { get { return BusinessIDComparer_Impl.Instance(); } }

    /// <summary>
    /// Comparer for WorldID keys, with the same lazy single instance and int-cast hash as the
    /// comparers above.
    /// </summary>
    public class WorldIDComparer_Impl : IEqualityComparer<WorldID>
    {
        static WorldIDComparer_Impl _instance = null;
        public static WorldIDComparer_Impl Instance()
        {
            if (_instance == null)
            {
                _instance = new WorldIDComparer_Impl();
            }
            return _instance;
        }

        public bool Equals(WorldID x, WorldID y)
        {
            return x == y;
        }

        public int GetHashCode(WorldID obj)
        {
            return (int)obj;
        }
    } public static WorldIDComparer_Impl WorldIDComparer { get { return WorldIDComparer_Impl.Instance(); } }

    /// <summary>
    /// Comparer for BonusType keys, following the shared == and int-cast scheme.
    /// </summary>
    public class BonusTypeComparer_Impl : IEqualityComparer<BonusType>
    {
        static BonusTypeComparer_Impl _instance = null;
        public static BonusTypeComparer_Impl Instance()
        {
            if (_instance == null)
            {
                _instance = new BonusTypeComparer_Impl();
            }
            return _instance;
        }

        public bool Equals(BonusType x, BonusType y)
        {
            return x == y;
        }

        public int GetHashCode(BonusType obj)
        {
            return (int)obj;
        }
    } public static BonusTypeComparer_Impl BonusTypeComparer { get { return BonusTypeComparer_Impl.Instance(); } }

    /// <summary>
    /// Comparer for UpgradeAmount keys; equality and hashing both go through the value as it is and
    /// its int cast.
    /// </summary>
    public class UpgradeAmountComparer_Impl : IEqualityComparer<UpgradeAmount>
    {
        static UpgradeAmountComparer_Impl _instance = null;
        public static UpgradeAmountComparer_Impl Instance()
        {
            if (_instance == null)
            {
                _instance = new UpgradeAmountComparer_Impl();
            }
            return _instance;
        }

        public bool Equals(UpgradeAmount x, UpgradeAmount y)
        {
            return x == y;
        }

        public int GetHashCode(UpgradeAmount obj)
        {
            return (int)obj;
        }
    } public static UpgradeAmountComparer_Impl UpgradeAmountComparer { get { return UpgradeAmountComparer_Impl.Instance(); } }

    /// <summary>
    /// Compares DiamondTransactionType values; callers reach it through the
    /// DiamondReceivedTypeComparer property.
    /// </summary>
    public class DiamondReceivedTypeComparer_Impl : IEqualityComparer<DiamondTransactionType>
    {
        static DiamondReceivedTypeComparer_Impl _instance = null;
        public static DiamondReceivedTypeComparer_Impl Instance()
        {
            if (_instance == null)
            {
                _instance = new DiamondReceivedTypeComparer_Impl();
            }
            return _instance;
        }

        public bool Equals(DiamondTransactionType x, DiamondTransactionType y)
        {
            return x == y;
        }

        public int GetHashCode(DiamondTransactionType obj)
        {
            return (int)obj;
        }
    } public static DiamondReceivedTypeComparer_Impl DiamondReceivedTypeComparer { get { return DiamondReceivedTypeComparer_Impl.Instance(); } }

    /// <summary>
    /// Comparer for LWFAnimationClipType keys, built on first request and shared afterward.
    /// </summary>
    public class LWFAnimationClipTypeComparer_Impl : IEqualityComparer<LWFAnimationClipType>
    {
        static LWFAnimationClipTypeComparer_Impl _instance = null;
        public static LWFAnimationClipTypeComparer_Impl Instance()
        {
            if (_instance == null)
            {
                _instance = new LWFAnimationClipTypeComparer_Impl();
            }
            return _instance;
        }

        public bool Equals(LWFAnimationClipType x, LWFAnimationClipType y)
        {
            return x == y;
        }

        public int GetHashCode(LWFAnimationClipType obj)
        {
            return (int)obj;
        }
    } public static LWFAnimationClipTypeComparer_Impl LWFAnimationClipTypeComparer { get { return LWFAnimationClipTypeComparer_Impl.Instance(); } }

    /// <summary>
    /// Comparer for PlayerAnimations keys, equal by == and hashed by the int cast.
    /// </summary>
    public class PlayerAnimationsComparer_Impl : IEqualityComparer<PlayerAnimations>
    {
        static PlayerAnimationsComparer_Impl _instance = null;
        public static PlayerAnimationsComparer_Impl Instance()
        {
            if (_instance == null)
            {
                _instance = new PlayerAnimationsComparer_Impl();
            }
            return _instance;
        }

        public bool Equals(PlayerAnimations x, PlayerAnimations y)
        {
            return x == y;
        }

        public int GetHashCode(PlayerAnimations obj)
        {
            return (int)obj;
        }
    } public static PlayerAnimationsComparer_Impl PlayerAnimationsComparer { get { return PlayerAnimationsComparer_Impl.Instance(); } }

    /// <summary>
    /// Comparer for TouchType keys, following the same single-instance pattern.
    /// </summary>
    public class TouchTypeComparer_Impl : IEqualityComparer<TouchType>
    {
        static TouchTypeComparer_Impl _instance = null;
        public static TouchTypeComparer_Impl Instance()
        {
            if (_instance == null)
            {
                _instance = new TouchTypeComparer_Impl();
            }
            return _instance;
        }

        public bool Equals(TouchType x, TouchType y)
        {
            return x == y;
        }

        public int GetHashCode(TouchType obj)
        {
            return (int)obj;
        }
    } public static TouchTypeComparer_Impl TouchTypeComparer { get { return TouchTypeComparer_Impl.Instance(); } }

    /// <summary>
    /// Comparer for UnlockableType keys, the last of the shared comparers, reached through
    /// UnlockableTypeComparer.
    /// </summary>
    public class UnlockableTypeComparer_Impl : IEqualityComparer<UnlockableType>
    {
        static UnlockableTypeComparer_Impl _instance = null;
        public static UnlockableTypeComparer_Impl Instance()
        {
            if (_instance == null)
            {
                _instance = new UnlockableTypeComparer_Impl();
            }
            return _instance;
        }

        public bool Equals(UnlockableType x, UnlockableType y)
        {
            return x == y;
        }

        public int GetHashCode(UnlockableType obj)
        {
            return (int)obj;
        }
    } public static UnlockableTypeComparer_Impl UnlockableTypeComparer { get { return UnlockableTypeComparer_Impl.Instance(); } }
}
