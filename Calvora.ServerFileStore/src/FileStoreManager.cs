namespace Calvora.ServerFileStore;

/// <summary>
/// Represents a file store manager
/// </summary>
public class FileStoreManager : IFileStoreManager
{
	List<IFileStoreContainer> Containers = [];

	/// <summary>
	/// Add a container to the file store
	/// </summary>
	/// <param name="container">The <see cref="IFileStoreContainer"/> to add</param>
	/// <exception cref="ArgumentException">If <paramref name="container"/>'s <see cref="IFileStoreContainer.Name"/> is the same as an existing container</exception>
	public void AddContainer(IFileStoreContainer container)
	{
		// Uniqueness is by name and instance id together, so the same name can be added once per
		// instance id.
		if (Containers.Any(c => c.Name == container.Name && c.InstanceId == container.InstanceId))
		{
			throw new ArgumentException($"A container with the name \"{container.Name}\" already exists");
		}

		Containers.Add(container);
	}

	/// <summary>
	/// Get a container by its name
	/// </summary>
	/// <param name="name">Case sensitive name of the container</param>
	/// <returns>Null if the container does not exist</returns>
	public async Task<IFileStoreContainer> GetContainerByName(string name)
	{
		// Backslashes count as separators, so "Data\\a\\b" resolves the same as "Data/a/b".
		name = name.Replace("\\", "/");
		// Only the first segment selects a registered container. The rest, e.g. "a/b" in
		// "Data/a/b", is passed whole to that container's GetSubContainerAsync.
		int subFolderIndex = name.IndexOf("/");

		if (subFolderIndex != -1)
		{
			var restOfName = name.Substring(subFolderIndex + 1);
			name = name.Substring(0, subFolderIndex);
			// Without an instance id, the first container added with this name wins, even when
			// several instances share it.
			var container = Containers.FirstOrDefault(c => c.Name == name);
			if (container == null)
			{
				return null;
			}
			return await container.GetSubContainerAsync(restOfName).ConfigureAwait(false);
		}

		return Containers.FirstOrDefault(c => c.Name == name);
	}

	/// <summary>
	/// Get a container by its name and instance id
	/// </summary>
	/// <param name="name">Case sensitive name of the container</param>
	/// <param name="instanceId">Instance id of the container</param>
	/// <returns>Null if the container does not exist</returns>
	public virtual async Task<IFileStoreContainer> GetContainerByName(string name, int instanceId)
	{
		name = name.Replace("\\", "/");
		int subFolderIndex = name.IndexOf("/");

		if (subFolderIndex != -1)
		{
			var restOfName = name.Substring(subFolderIndex + 1);
			name = name.Substring(0, subFolderIndex);
			var container = Containers.FirstOrDefault(c => c.Name == name && c.InstanceId == instanceId);
			if (container == null)
			{
				return null;
			}
			return await container.GetSubContainerAsync(restOfName).ConfigureAwait(false);
		}

		return Containers.FirstOrDefault(c => c.Name == name && c.InstanceId == instanceId);
	}

	/// <summary>
	/// Gets a container instances by its name
	/// </summary>
	/// <param name="name">The name of the containers</param>
	/// <returns>An empty list if no containers exist with this name</returns>
	public async Task<IEnumerable<IFileStoreContainer>> GetContainerInstancesByName(string name)
	{
		name = name.Replace("\\", "/");
		int subFolderIndex = name.IndexOf("/");

		List<IFileStoreContainer> result = new List<IFileStoreContainer>();

		string restOfName = null;
		if (subFolderIndex != -1)
		{
			restOfName = name.Substring(subFolderIndex + 1);
			name = name.Substring(0, subFolderIndex);
		}

		// Returns one entry per registered instance with this name, in the order they were added.
		// When a path follows the first segment, the sub-container lookup result, when found, is
		// added instead of the instance itself.
		foreach (var container in Containers.Where(c => c.Name == name))
		{
			if (restOfName != null)
			{
				var subContainer = await container.GetSubContainerAsync(restOfName).ConfigureAwait(false);
				if (subContainer != null)
				{
					result.Add(subContainer);
				}
			}
			else
			{
				result.Add(container);
			}
		}

		return result;
	}

	/// <summary>
	/// Get all the containers in the Manager
	/// </summary>
	public IEnumerable<IFileStoreContainer> GetContainers()
	{
		// This is the live list, so containers added or removed later also show up through a
		// reference held by a caller.
		return Containers;
	}

	/// <summary>
	/// Get a container by its name synchronously
	/// </summary>
	/// <param name="name">Case sensitive name of the container</param>
	/// <returns>Null if the container does not exist</returns>
	/// <exception cref="System.NotSupportedException">If the requested container is a sub container. (Not supported in offline mode)</exception>
	public IFileStoreContainer GetContainerByNameSync(string name)
	{
		name = name.Replace("\\", "/");
		// Sub-container lookup is only available asynchronously, so any separator left after
		// normalising throws instead of being resolved.
		if (name.IndexOf("/") != -1)
		{
			throw new NotSupportedException("Sync method does not support sub containers");
		}

		return Containers.FirstOrDefault(c => c.Name == name);
	}

	/// <summary>
	/// Get a container by its name and instance id synchronously
	/// </summary>
	/// <param name="name">Case sensitive name of the container</param>
	/// <param name="instanceId">Instance id of the container</param>
	/// <returns>Null if the container does not exist</returns>
	/// <exception cref="System.NotSupportedException">If the requested container is a sub container. (Not supported in offline mode)</exception>
	public IFileStoreContainer GetContainerByNameSync(string name, int instanceId)
	{
		name = name.Replace("\\", "/");
		if (name.IndexOf("/") != -1)
		{
			throw new NotSupportedException("Sync method does not support sub containers");
		}
		return Containers.FirstOrDefault(c => c.Name == name && c.InstanceId == instanceId);
	}

	/// <summary>
	/// Removes a registered container
	/// </summary>
	/// <param name="container">The <see cref="IFileStoreContainer"/> to remove</param>
	public void RemoveContainer(IFileStoreContainer container)
	{
		Containers.Remove(container);
	}

	/// <summary>
	/// Attempt to get the HTTP Content-Type of a blob
	/// </summary>
	/// <param name="subpath">The subpath of the blob</param>
	/// <param name="contentType">The Content-Type of the container. Returns null when the method returns false</param>
	/// <returns>True if contentType is set to a proper Content-Type</returns>
	public virtual bool TryGetContentType(string subpath, out string contentType)
	{
		// The base class knows no content types; derived managers override this to supply them.
		contentType = null;
		return false;
	}

	/// <summary>
	/// Get the base URL of a container instance
	/// </summary>
	/// <param name="containerName">Case sensitive name of the container</param>
	/// <param name="instanceId">Instance id of the container, or null for the first one added with this name</param>
	/// <returns>The container's Uri, or null if the container does not exist or has no Uri</returns>
	public string GetBaseUrlForInstance(string containerName, int? instanceId = null)
	{
		var container = instanceId.HasValue ? GetContainerByNameSync(containerName, instanceId.Value) : GetContainerByNameSync(containerName);
		return container?.Uri?.ToString();
	}

	/// <summary>
	/// Get the base URL of every instance of a container, by instance id
	/// </summary>
	/// <param name="containerName">The name of the containers</param>
	public async Task<Dictionary<byte, string>> GetBaseUrlForAllInstances(string containerName)
	{
		return (await GetContainerInstancesByName(containerName).ConfigureAwait(false))
			.ToDictionary(c => c.InstanceId, c => c.Uri?.ToString());
	}
}
