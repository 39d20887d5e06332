// Stand-in for the gas dispenser's controller, a device that can't be had here; not the device.
// It answers ModBus TCP reads of holding registers (function 0x03, unit 1) on 127.0.0.1 only,
// from a JSON array of 42 numbers (registers 0x00 to 0x29) in a file that it reads afresh at
// each request, so that an edit shows at the next poll. modbus-serial speaks the protocol.
// Usage: node controller.js [REGISTERS.json] [PORT]   (defaults: registers.json beside it, 2222)
const fs = require("fs");
const path = require("path");
const ModbusRTU = require("modbus-serial");

const file = process.argv[2] || path.join(__dirname, "registers.json");
const port = Number(process.argv[3] || 2222);

const vector = {
    getMultipleHoldingRegisters: function(address, length) {
        const registers = JSON.parse(fs.readFileSync(file, "utf8"));
        if (address + length > registers.length) {
            throw { modbusErrorCode: 0x02, msg: "Illegal data address" };
        }
        return registers.slice(address, address + length);
    }
};

const server = new ModbusRTU.ServerTCP(vector, { host: "127.0.0.1", port: port, unitID: 1 });
server.on("initialized", function() {
    console.log("listening on 127.0.0.1:" + port);
});
server.on("serverError", function(error) {
    console.error(error.message);
    process.exit(1);
});
