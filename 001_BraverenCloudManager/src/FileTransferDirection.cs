/*
 * Direction of a file transfer: Upload is 0, Download is 1.
 */
namespace Braveren.CloudManager
{
	enum FileTransferDirection
	{
		Upload = 0,
		Download = 1
	}
}
