namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks.Core;

/// <summary>
/// Helper for <see cref="ISymlinkableEntity"/>.
/// </summary>
public static class SymlinkableEntityExtensions
{
	/// <summary>
	/// Return <c>true</c> if any parent is a symlink.
	/// </summary>
	public static bool IsImplicitSymlink(this ISymlinkableEntity? entity)
	{
		if (entity == null)
		{
			return false;
		}

		// Only ancestors are checked; the entity's own IsSymlink flag is left out on purpose,
		// since callers test it separately.
		entity = entity.Parent;

		if (entity == null)
		{
			return false;
		}

		while (true)
		{
			if (entity.IsSymlink)
			{
				return true;
			}

			ISymlinkableEntity? parent = entity.Parent;
			if (parent == null)
			{
				return entity.IsSymlink;
			}
			else
			{
				entity = parent;
			}
		}
	}

	public static bool IsSymlinkIntelligent(this ISymlinkableEntity? entity)
	{
		// A null entity counts as a symlink here, unlike IsImplicitSymlink, which returns false
		// for null.
		return entity == null || entity.IsSymlink || entity.IsImplicitSymlink();
	}

	public static bool IsTargetIntelligent(this ISymlinkableEntity? entity)
	{
		// A null entity counts as a target here, unlike IsImplicitTarget, which returns false for
		// null.
		return entity == null || entity.IsTarget || entity.IsImplicitTarget();
	}

	/// <summary>
	/// Return <c>true</c> if any parent is a target.
	/// </summary>
	public static bool IsImplicitTarget(this ISymlinkableEntity? entity)
	{
		if (entity == null)
		{
			return false;
		}

		entity = entity.Parent;

		if (entity == null)
		{
			return false;
		}

		while (true)
		{
			if (entity.IsTarget)
			{
				return true;
			}

			ISymlinkableEntity? parent = entity.Parent;
			if (parent == null)
			{
				return entity.IsTarget;
			}
			else
			{
				entity = parent;
			}
		}
	}

	/// <summary>
	/// Returns if <see cref="ISymlinkableEntity"/> references from different project,
	/// so is a standalone symlink (independent of being visible or not).
	/// </summary>
	/// <param name="entity"></param>
	/// <returns></returns>
	public static bool IsStandaloneSymlink(this ISymlinkableEntity? entity)
	{
		if (entity == null)
		{
			return false;
		}

		ISymlinkableEntity? parent = entity.Parent;

		// True with no parent or a parent that isn't a symlink. Only the direct parent is looked
		// at, not grandparents.
		return !(parent != null && parent.IsSymlink);
	}

	/// <summary>
	/// Returns if <see cref="ISymlinkableEntity"/> references from different project,
	/// so is a standalone target (independent of being visible or not).
	/// </summary>
	/// <param name="entity"></param>
	/// <returns></returns>
	public static bool IsStandaloneTarget(this ISymlinkableEntity? entity)
	{
		if (entity == null)
		{
			return false;
		}

		ISymlinkableEntity? parent = entity.Parent;

		return !(parent != null && parent.IsTarget);
	}

	/// <summary>
	/// Gets the target that has no parent which is target/symlink.
	/// </summary>
	/// <param name="entity"></param>
	/// <returns></returns>
	public static ISymlinkableEntity? GetRootSymlinkTarget(this ISymlinkableEntity? entity)
	{
		if (entity == null)
		{
			return null;
		}

		ISymlinkableEntity result = entity;

		// Returns the outermost explicit target. Example: for a paragraph target inside an article
		// target, this is the article. If no target is found, the entity itself is returned. Each
		// step walks all ancestors again, so cost grows with the square of the depth.
		while (entity != null)
		{
			if (entity.IsTarget == true && entity.IsImplicitTarget() == false)
			{
				return entity;
			}

			entity = entity.Parent;
		}

		return result;
	}
}
