# make test: builds the plug-in, the stand-ins, the example and the tests, and runs the tests.
# make run ARGS="tray 1": starts the example (the launcher's part) with a query and a result number.
export WIN32_TRAY ?= $(CURDIR)/stubs/win32/tray.txt
export LD_LIBRARY_PATH := $(CURDIR)/stubs/win32/bin
XUNIT := $(HOME)/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe

build:
	mkdir -p stubs/win32/bin
	gcc -shared -fPIC -o stubs/win32/bin/libuser32.so stubs/win32/user32.c -lgdiplus
	gcc -shared -fPIC -o stubs/win32/bin/libkernel32.so stubs/win32/kernel32.c
	dotnet build tests/Tests.csproj
	dotnet build example/Example.csproj

test: build
	xvfb-run -a mono $(XUNIT) tests/bin/Debug/net48/Tests.dll -noshadow

run: build
	xvfb-run -a mono example/bin/Debug/net48/Example.exe $(ARGS)

.PHONY: build test run
