/*
 * Installs each face of each font listed in the installation manifest. Every face is passed to the
 * fonts installer synchronously together with its font's name.
 */
using InTouch.Conventions.Extensions;
using InTouch.MediatR.Definitions;
using static InTouch.Workflows.StateMachine.Generated.InstallationStates;
using InTouch.FilesManagement.Services.Fonts;

namespace InTouch.Workflows.MediatR.CommandHandlers.Install;

public class InstallFontsCommandHandler : TestableAsyncRequestHandler<InstallFonts>
{
    private readonly IFontsInstaller _fontsInstaller;

    public InstallFontsCommandHandler(IFontsInstaller fontsInstaller)
    {
        _fontsInstaller = fontsInstaller;
    }

    protected override Task Handle(InstallFonts request, CancellationToken cancellationToken)
    {
        // A null or empty font list ends the step at once with a completed task.
        if (request.Manifest.Fonts == null || request.Manifest.Fonts.Any() == false)
        {
            return Task.CompletedTask;
        }
        
        request.Manifest.Fonts.Do(font => font.Faces.ForEach(face => _fontsInstaller.Install(font.FontName, face)));

        return Task.CompletedTask;
    }
}
