/*
 * Uninstalls the InTouch service itself and then removes its root and logs folders. The handler
 * sends an Uninstall command for the service's short name with an empty version through MediatR,
 * using a fresh id and cancellation source. It erases the folders only when that command returns
 * Success; any other result is returned unchanged.
 */
using InTouch.Conventions;
using InTouch.DTO;
using InTouch.FilesManagement.Services.FileSystem;
using InTouch.IPC.DTOs.OperationEvents;
using InTouch.MediatR.Definitions;
using MediatR;

namespace InTouch.Workflows.MediatR.Commands;

public class UninstallInTouch
{
    /// <summary>
    /// Each new command gets a manifest with an empty version, plus a new id and cancellation
    /// source.
    /// </summary>
    public class Command : AppWorkflowCommand
    {
        public Command() :
            base(
                new()
                {
                    Name = InTouchService.ShortName,
                    FullVersionName = ""
                },
                OperationContext.Uninstall, Guid.NewGuid(),
                new()
            )
        {
        }
    }

    public class CommandHandler(IMediator _mediatR, IFileSystemController _fileSystemController) : ICommandHandler<Command, OperationResult>
    {
        public async Task<OperationResult> Handle(Command notification, CancellationToken cancellationToken)
        {
            OperationResult operationResult = await Uninstall(cancellationToken);

            if(operationResult.ExitCode != OperationExitCodeEnum.Success)
            {
                return operationResult;
            }

            // The folders are erased only after a successful uninstall, so a failed run leaves the
            // logs and root folder in place.
            EraseFolders();
            return new(OperationExitCodeEnum.Success);
        }

        private async Task<OperationResult> Uninstall(CancellationToken cancellationToken)
        {
            Uninstall.Command uninstallCommand = new(InTouchService.ShortName, "", Guid.NewGuid(), new());

            return await _mediatR.Send(uninstallCommand, cancellationToken);
        }

        private void EraseFolders()
        {
            _fileSystemController.DeleteDirectory(InTouchEnvironment.RootFolder.FullName, false);
            _fileSystemController.DeleteDirectory(InTouchEnvironment.LogsFolder.FullName, false);
        }
    }
}
