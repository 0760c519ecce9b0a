
/*
 * Lists surgery actions, each pairing a verb (remove, append or fuse) with a body part. NULL is
 * zero, so an unset value means no action, and the other members count up from one in declaration
 * order.
 */
namespace SignsOfLife.Prefabs.StaticPrefabs
{
	enum SurgeryActionType : int
	{
		NULL = 0,
		REMOVE_BACK_LEG,
		REMOVE_FRONT_LEG,
		APPEND_BACK_LEG,
		APPEND_FRONT_LEG,
		FUSE_BACK_LEG,
		FUSE_FRONT_LEG,
		REMOVE_BACK_ARM,
		REMOVE_FRONT_ARM,
		APPEND_BACK_ARM,
		APPEND_FRONT_ARM,
		FUSE_BACK_ARM,
		FUSE_FRONT_ARM,
		REMOVE_HEART,
		APPEND_HEART,
		FUSE_HEART,
		REMOVE_STOMACH,
		APPEND_STOMACH,
		FUSE_STOMACH,
		REMOVE_LUNGS,
		APPEND_LUNGS,
		FUSE_LUNGS,
		REMOVE_EYES,
		APPEND_EYES,
		FUSE_EYES
	
	}
}
