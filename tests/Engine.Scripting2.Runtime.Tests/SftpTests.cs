/*
 * Runs a script that creates a folder, uploads, renames, lists and downloads through the SFTP
 * module, then checks both the printed answer and the bytes left in the in-memory remote.
 */
using Xunit;

namespace Engine.Scripting2.Runtime.Tests;

public class SftpTests
{
    [Fact]
    public async Task TheSftpModuleWorksTheRemoteFilesThroughTheHostsSftp()
    {
        var remote = new InMemorySftp();
        const string script = "let a = SFTP.createDirectory('/in')\n" +
            "let b = SFTP.uploadStream(encodeText('payload', 'utf-8'), '/in/a.txt')\n" +
            "let c = SFTP.renameFile('/in/a.txt', '/in/b.txt')\n" +
            "return [SFTP.directoryExists('/in'), SFTP.fileExists('/in/a.txt'), decodeText(SFTP.downloadStream('/in/b.txt'), 'utf-8'), select Name, Size from SFTP.listDirectories('/in', '*')]";

        var printed = await Playground.Print(script, remote);

        // "payload" is seven UTF-8 bytes, hence Size 7, and after the rename only b.txt remains.
        Assert.Equal("[true, false, \"payload\", [{Name: \"b.txt\", Size: 7}]]", printed);
        Assert.Equal("payload", System.Text.Encoding.UTF8.GetString(remote.Files["/in/b.txt"]));
    }
}
